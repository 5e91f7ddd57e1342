/*
 * Checks the parsed tree: parent links and line numbers, child replacement through SetChild,
 * operator grouping, flags on name expressions, destructuring paths, initializer checks and
 * priority insertion of statements. Walk, Find and Name search depth first, each node before its
 * children, in child index order.
 */
using System.Collections.Generic;
using JScriptCodeDom;
using Xunit;

namespace JScriptCodeDom.Tests
{
    public class TreeTests
    {
        private static IEnumerable<CodeObject> Walk(CodeObject node)
        {
            yield return node;
            for (int i = 0; i < node.ChildCount; i++)
            {
                CodeObject child = node.GetChild(i);
                // Null children, such as the name of an anonymous function or the value of a
                // shorthand key, are skipped.
                if (child == null)
                    continue;
                foreach (CodeObject below in Walk(child))
                    yield return below;
            }
        }

        private static T Find<T>(CodeObject root, System.Func<T, bool> match) where T : CodeObject
        {
            // Returns the first match in walk order, or null when none matches.
            foreach (CodeObject node in Walk(root))
                if (node is T && match((T)node))
                    return (T)node;
            return null;
        }

        private static CodeIdentityExpression Name(CodeObject root, string name)
        {
            return Find<CodeIdentityExpression>(root, n => n.Name == name);
        }

        [Fact]
        public void EveryNodeKnowsItsParentAndLine()
        {
            CodeRoot root = CodeParser.Parse("var a = b + 1;\nif (a) {\n  c(a, `t${d}`);\n}\nclass K { m(x = y * 2) { return z; } }", "t.js", 0, true);
            // Every non-null child must name as Parent the node that returned it.
            foreach (CodeObject node in Walk(root))
                for (int i = 0; i < node.ChildCount; i++)
                    if (node.GetChild(i) != null)
                        Assert.Same(node, node.GetChild(i).Parent);
            Assert.Equal(3, Find<CodeFunctionCallExpression>(root, c => true).LineNumber);
            Assert.Equal(5, Name(root, "y").LineNumber);
            Assert.IsType<CodeBinaryOperatorExpression>(Name(root, "y").Parent);
            Assert.Equal(3, Name(root, "d").LineNumber);
        }

        [Fact]
        public void SetChildReplacesNodeAndSetsParent()
        {
            CodeRoot root = CodeParser.Parse("f(a, b);");
            var call = Find<CodeFunctionCallExpression>(root, c => true);
            var replacement = new CodeIdentityExpression("z");
            // Arguments come first, so index 1 is b and index 2 is the callee f.
            call.SetChild(1, replacement);
            Assert.Same(call, replacement.Parent);
            call.SetChild(2, new CodeIdentityExpression("g"));
            Assert.Equal("g(a,z);", root.ToString());
        }

        [Fact]
        public void FunctionChildrenArePutBack()
        {
            CodeRoot root = CodeParser.Parse("function f(a = 1) { return a; }");
            var func = Find<CodeFunctionExpression>(root, c => true);
            // The name, the one argument and the body make three children. The default a = 1
            // counts as a single argument and is gone once it is replaced.
            Assert.Equal(3, func.ChildCount);
            func.SetChild(0, new CodeIdentityExpression("g"));
            func.SetChild(1, new CodeIdentityExpression("b"));
            var body = new CodeFunctionBody(root, root);
            body.Statements.Add(new CodeSimpleStatement("return", new CodeIdentityExpression("b")));
            func.SetChild(2, body);
            Assert.Equal("function g(b){return b;};", root.ToString());
        }

        [Fact]
        public void OperatorsGroupAsJavaScriptGroupsThem()
        {
            // Subtraction groups to the left, so a - b - c is (a - b) - c.
            var minus = (CodeBinaryOperatorExpression)((CodeExpressionStatement)CodeParser.Parse("a - b - c").Statements[0]).Expression;
            Assert.Equal("a-b", minus.LeftExpression.ToString());
            Assert.Equal("c", minus.RightExpression.ToString());

            var sum = (CodeBinaryOperatorExpression)((CodeExpressionStatement)CodeParser.Parse("a * b + c").Statements[0]).Expression;
            Assert.Equal("+", sum.Operator);
            Assert.Equal("a*b", sum.LeftExpression.ToString());

            // Assignment binds loosest, then &&, and == binds tighter than &&. The arithmetic on
            // the left groups as (a * b + c) - d.
            var mixed = (CodeBinaryOperatorExpression)((CodeExpressionStatement)CodeParser.Parse("x = a * b + c - d && e == f").Statements[0]).Expression;
            Assert.Equal("=", mixed.Operator);
            var and = (CodeBinaryOperatorExpression)mixed.RightExpression;
            Assert.Equal("&&", and.Operator);
            Assert.Equal("a*b+c-d", and.LeftExpression.ToString());
            Assert.Equal("-", ((CodeBinaryOperatorExpression)and.LeftExpression).Operator);
            Assert.Equal("==", ((CodeBinaryOperatorExpression)and.RightExpression).Operator);

            // ?? binds looser than ==, so its right side is b==c.
            var nullish = (CodeBinaryOperatorExpression)((CodeExpressionStatement)CodeParser.Parse("a ?? b == c").Statements[0]).Expression;
            Assert.Equal("??", nullish.Operator);
            Assert.Equal("b==c", nullish.RightExpression.ToString());
        }

        [Fact]
        public void ChainedAssignmentGroupsToTheRight()
        {
            CodeRoot root = CodeParser.Parse("a = b = c; x ??= y ??= z;");
            var assign = (CodeBinaryOperatorExpression)((CodeExpressionStatement)root.Statements[0]).Expression;
            Assert.Equal("a", assign.LeftExpression.ToString());
            // a = b = c is a = (b = c), so b, the inner target, is also marked as set.
            Assert.Equal("b=c", assign.RightExpression.ToString());
            Assert.Equal("y??=z", ((CodeBinaryOperatorExpression)((CodeExpressionStatement)root.Statements[1]).Expression).RightExpression.ToString());
            Assert.True(Name(root, "b").IsBeSetted);
        }

        [Fact]
        public void SetChildZeroReplacesTheBlockOfLoopsAndCases()
        {
            CodeRoot root = CodeParser.Parse("while (a) b(); do c(); while (d); switch (e) { case 1: f(); }");
            var owners = new CodeObject[] { root.Statements[0], root.Statements[1], ((CodeSwitchStatement)root.Statements[2]).Cases[0] };
            foreach (CodeObject owner in owners)
            {
                var block = new CodeBlock(root);
                block.Statements.Add(new CodeIdentityExpression("g").CreateStatement());
                // Index 0 of while, do-while and a case is the block, which SetChild replaces.
                owner.SetChild(0, block);
                Assert.Same(block, owner.GetChild(0));
            }
            // The expected text is the compact written form after all three replacements.
            Assert.Equal("while(a){g;};do{g;}while(d);;switch(e){case 1:g;};", root.ToString());
        }

        [Fact]
        public void IsReferenceIsFalseOnlyInNamePositions()
        {
            CodeRoot root = CodeParser.Parse("a.b; x = {c: d}; try {} catch (e) {}");
            // a is read, b after the dot is only a member name, c is an object key, d is a value
            // that is read, and e is a catch variable; only a and d are references.
            Assert.True(Name(root, "a").IsReference);
            Assert.False(Name(root, "b").IsReference);
            Assert.True(Name(root, "b").IsMemberName);
            Assert.False(Name(root, "c").IsReference);
            Assert.True(Name(root, "d").IsReference);
            Assert.False(Name(root, "e").IsReference);
            Assert.True(Name(root, "e").IsCatchVariable);
        }

        [Fact]
        public void IsBeSettedFindsAssignedNames()
        {
            CodeRoot root = CodeParser.Parse("x = 1; y += 2; z++; --v; w == 1; typeof t; r %= 2; u ??= 3;");
            // Plain, compound and ??= assignments and both ++ and -- forms mark a name as set. ==
            // does not, and typeof sets IsBeTypeof instead.
            Assert.True(Name(root, "x").IsBeSetted);
            Assert.True(Name(root, "y").IsBeSetted);
            Assert.True(Name(root, "r").IsBeSetted);
            Assert.True(Name(root, "u").IsBeSetted);
            Assert.True(Name(root, "z").IsBeSetted);
            Assert.True(Name(root, "v").IsBeSetted);
            Assert.False(Name(root, "w").IsBeSetted);
            Assert.True(Name(root, "t").IsBeTypeof);
        }

        [Fact]
        public void DestructuringMapsNamesToPaths()
        {
            CodeRoot root = CodeParser.Parse("var {a, b: [c, , ...d], e: {f = 1}} = o, g = 1, [x, [h] = [], {k: [m] = []}] = p;");
            var vars = (CodeVariableDeclarationStatement)root.Statements[0];
            var decl = (CodeVariableDeclarationExpression)vars.Variables[0];
            var map = decl.GetDistructionPathMap();
            // Each bound name maps to its path from the source value. The hole in [c, , ...d]
            // still takes an index, so d is at b[2], and a default such as f = 1 keeps the path
            // e.f.
            Assert.Equal(new Dictionary<string, string> { { "a", "a" }, { "c", "b[0]" }, { "d", "b[2]" }, { "f", "e.f" } }, map);
            // BuildPathReference turns a dotted path into member and index access, with numeric
            // parts becoming [0].
            Assert.Equal("o.b[0]", CodeVariableDeclarationExpression.BuildPathReference(new CodeIdentityExpression("o"), "b.0").ToString());
            var names = new List<string>();
            decl.AddNameToList(names);
            ((CodeVariableDeclarationExpression)vars.Variables[1]).AddNameToList(names);
            // Names are collected in source order across declarations, destructured names and the
            // plain g alike.
            Assert.Equal(new[] { "a", "c", "d", "f", "g" }, names);
            // g = 1 has no pattern, so asking for its path map throws.
            Assert.Throws<System.Exception>(() => ((CodeVariableDeclarationExpression)vars.Variables[1]).GetDistructionPathMap());
            var nested = ((CodeVariableDeclarationExpression)vars.Variables[2]).GetDistructionPathMap();
            // Defaults on nested patterns do not change the paths: h is p[1][0] and m is
            // p[2].k[0].
            Assert.Equal("p[1][0]", CodeVariableDeclarationExpression.BuildPathReference(new CodeIdentityExpression("p"), nested["h"]).ToString());
            Assert.Equal("p[2].k[0]", CodeVariableDeclarationExpression.BuildPathReference(new CodeIdentityExpression("p"), nested["m"]).ToString());
        }

        [Fact]
        public void InvalidDeclarationNameIsRefused()
        {
            // A member expression is not a name that can be declared, so parsing fails.
            Assert.Throws<CodeParseException>(() => CodeParser.Parse("var [a.b] = o;"));
        }

        [Fact]
        public void HaveNoReferenceLooksOnlyAtInitializers()
        {
            // True when every initializer is a literal, arrays of literals included; a single name
            // such as c makes it false.
            Assert.True(((CodeVariableDeclarationStatement)CodeParser.Parse("var a = 1, b = [2, \"c\"];").Statements[0]).HaveNoReference());
            Assert.False(((CodeVariableDeclarationStatement)CodeParser.Parse("var a = 1, b = [c];").Statements[0]).HaveNoReference());
        }

        [Fact]
        public void InsertPriorityKeepsDirectivesFirstAndOrdersByPriority()
        {
            CodeRoot root = CodeParser.Parse("'use strict'; f();");
            CodeStatementCollection statements = root.Statements;
            // Removes f(), leaving only the directive.
            statements.RemoveAt(1);
            foreach (var name in new[] { "p5", "p1", "p3" })
                statements.InsertPriority(name[1] - '0', CodeParser.Parse("var " + name + ";").Statements[0] as CodeStatement);
            statements.InsertPriority(3, CodeParser.Parse("var q3;").Statements[0] as CodeStatement);
            // The directive stays first and higher priorities come earlier. q3 goes after p3,
            // which has the same priority and was inserted before it.
            Assert.Equal("'use strict';var p5;var p3;var q3;var p1;", root.ToString());
        }
    }
}
