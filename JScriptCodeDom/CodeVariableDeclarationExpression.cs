/*
 * Declaration node that pairs a declared name or destructuring pattern with an optional
 * initializer, written as "name=init" without a declaration keyword. Every assignment to
 * VariableName, including replacement through SetChildInternal, is validated by CheckVariableName.
 * For patterns, GetDistructionPathMap uses BuildMap to map each bound name to its access path
 * within the initialized value, and BuildPathReference rebuilds an expression from such a path.
 */
using System;
using System.Collections.Generic;

namespace JScriptCodeDom
{
    public class CodeVariableDeclarationExpression : CodeExpression
    {
        CodeExpression _vn;
        /// <summary>
        /// Read by the VariableName setter at assignment time, so it must be set before the name is
        /// assigned; the string constructor always uses an identifier and does not need it.
        /// </summary>
        public bool AllowLiteralName;

        public CodeVariableDeclarationExpression() { }

        public CodeVariableDeclarationExpression(string varname)
        {
            this.VariableName = new CodeIdentityExpression(varname);
        }

        public CodeExpression VariableName
        {
            get
            {
                return _vn;
            }

            set
            {
                // Null passes the check, so a node can start out or be reset without a name.
                CheckVariableName(value, AllowLiteralName);
                _vn = value;
            }
        }
        public CodeExpression InitExpression;

        public bool ContainsName(string name)
        {
            // Only an identifier name can be compared; any other name, including null, throws.
            if (VariableName is CodeIdentityExpression)
                return name == ((CodeIdentityExpression) VariableName).Name;
            else
                throw new Exception("not impl for " + VariableName);
        }

        static string CombineName(string prefix, string name)
        {
            // Joins a path segment onto a prefix: a null prefix gives "a", prefix "a" with "0"
            // gives "a[0]", and prefix "a" with "b" gives "a.b".
            if (string.IsNullOrEmpty(prefix))
                return name;
            int i;
            if (int.TryParse(name, out i))
                return prefix + "[" + i + "]";
            return prefix + "." + name;
        }

        /// <summary>
        /// Turns a path back into an expression: "0.x" on obj yields obj[0].x, and the map's
        /// "b[0]" or "0[1]" yields obj.b[0] or obj[0][1]. Numeric segments become bracket access,
        /// all others member access.
        /// </summary>
        public static CodeExpression BuildPathReference(CodeExpression left, string path)
        {
            // Brackets are turned into dots before splitting, so "a.b[1]" becomes the segments a,
            // b and 1.
            foreach (var name in path.Replace("[", ".").Replace("]", "").Split(new char[] { '.' }))
            {
                int i;
                if (int.TryParse(name, out i))
                {
                    left = new CodeBracketCallExpression(left, new CodeExpressionCollection(new CodeExpression[] {
                        new CodeNumberExpression(name) }));
                }
                else
                    left = new CodeMemberAccessExpression(left, new CodeIdentityExpression(name));
            }
            return left;
        }

        static void BuildMap(Dictionary<string, string> map, CodeExpression exp, string prefix)
        {
            // In an object pattern, each key names a binding or a nested pattern, so {a, b:{c}}
            // maps a to "a" and c to "b.c".
            if (exp is CodeBlockObjectExpression)
            {
                var bo = (CodeBlockObjectExpression) exp;
                foreach (CodeBlockObjectItemExpression item in bo.Arguments)
                {
                    string name;
                    var left = item.LeftExpression;
                    // A unary key, whatever its operator, is replaced by its target.
                    if (left is CodeUnaryOperatorExpression)
                        left = ((CodeUnaryOperatorExpression) left).TargetExpression;
                    // A default such as a=1 contributes only its left identifier; any other left
                    // side throws.
                    if (left is CodeBinaryOperatorExpression)
                    {
                        var bexp = left as CodeBinaryOperatorExpression;
                        var q = bexp.LeftExpression as CodeIdentityExpression;
                        if (q == null)
                            throw new Exception("Invalid Expression : " + exp);
                        left = q;
                    }
                    if (left is CodeIdentityExpression)
                    {
                        name = ((CodeIdentityExpression) left).Name;
                    }
                    else if (left is CodeNumberExpression)
                    {
                        name = ((CodeNumberExpression)left).Value;
                    }
                    else if (left is CodeStringExpression)
                    {
                        name = ((CodeStringExpression) left).Value;
                    }
                    else if (left is CodeBracketArrayExpression)
                    {
                        name = left.ToString();
                    }
                    else
                        throw new Exception("Invalid Expression : " + exp);
                    
                    // A shorthand key has no right side and maps to its own path, so {a} under
                    // prefix p gives a the path "p.a".
                    if (item.RightExpression == null)
                    {
                        map[name] = CombineName(prefix, name);
                    }
                    else
                    {
                        BuildMap(map, item.RightExpression, CombineName(prefix, name));
                    }
                }
            }
            else if (exp is CodeBracketArrayExpression)
            {
                var arr = ((CodeBracketArrayExpression) exp).Arguments;
                // Array elements use their index as the path segment, so [x, , y] maps x to "0"
                // and y to "2" at the top level, or x to "p[0]" under prefix p; empty slots keep
                // their index but bind nothing.
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = (CodeExpression) arr[i];
                    // Spread prefixes, even repeated ones, are stripped, so ...rest binds at its
                    // own index.
                    while (item is CodeUnaryOperatorExpression && ((CodeUnaryOperatorExpression)item).Operator == "...")
                        item = ((CodeUnaryOperatorExpression)item).TargetExpression;
                    if (item is CodeIdentityExpression)
                    {
                        map[((CodeIdentityExpression)item).Name] = CombineName(prefix, i.ToString());
                    }
                    else if (item is CodeBlockObjectExpression)
                    {
                        BuildMap(map, item, CombineName(prefix, i.ToString()));
                    }
                    else if (item is CodeBracketArrayExpression)
                    {
                        BuildMap(map, item, CombineName(prefix, i.ToString()));
                    }
                    else if (item is CodeEmptyItemExpression)
                    {
                    }
                    else if (item is CodeBinaryOperatorExpression)
                    {
                        // A default such as x=5 binds x at the element's index through its left
                        // side.
                        var a = (CodeBinaryOperatorExpression) item;
                        BuildMap(map, a.LeftExpression, CombineName(prefix, i.ToString()));
                    }
                    else if (item is CodeFunctionCallExpression)
                    {
                        var funexp = (CodeFunctionCallExpression) item;
                        // For a call element, only the callee expression is mapped at that index.
                        BuildMap(map, funexp.Expression, CombineName(prefix, i.ToString()));
                    }
                    else
                        throw new Exception("Invalid Expression : " + item);
                }
            }
            else if (exp is CodeIdentityExpression)
            {
                // A bare identifier takes the whole current prefix, which is where nested
                // recursion ends.
                map[((CodeIdentityExpression)exp).Name] = prefix;
            }
            else if (exp is CodeBinaryOperatorExpression)
            {
                var bexp = (CodeBinaryOperatorExpression)exp;
                // A binary expression contributes its left side at the same prefix; any other
                // expression type adds nothing.
                BuildMap(map, bexp.LeftExpression, prefix);
            }
        }

        public Dictionary<string, string> GetDistructionPathMap()
        {
            // Only patterns have a path map; a plain identifier throws, and AddNameToList avoids
            // this by handling identifiers itself.
            if (this.VariableName is CodeIdentityExpression)
                throw new Exception("Not For CodeIdentityExpression");
            Dictionary<string, string> map = new Dictionary<string, string>();
            // The top-level prefix is null, so top-level keys map to their bare names.
            BuildMap(map, VariableName, null);
            return map;
        }

        public void AddNameToList(List<string> list)
        {
            if (VariableName is CodeIdentityExpression)
                list.Add(((CodeIdentityExpression)VariableName).Name);
            else
            {
                // Pattern names are the map's keys, so a name bound twice appears once, holding
                // the last path written for it.
                list.AddRange(GetDistructionPathMap().Keys);
            }
        }

        static void CheckVariableName(CodeExpression exp)
        {
            // Nested checks go through this overload, so literal names are never allowed below the
            // top level.
            CheckVariableName(exp, false);
        }

        static void CheckVariableName(CodeExpression exp, bool allowLiteralName)
        {
            // Null and identifiers are always accepted; string, number and array literal names
            // pass only with allowLiteralName.
            if (exp == null)
                return;
            if (exp is CodeIdentityExpression)
                return;
            
            if (allowLiteralName)
            {
                if (exp is CodeStringExpression || exp is CodeNumberExpression)
                    return;
            }
            if (allowLiteralName && exp is CodeBracketArrayExpression) {
                return;
            }
            if (exp is CodeBlockObjectExpression)
            {
                var bo = (CodeBlockObjectExpression) exp;
                foreach (CodeBlockObjectItemExpression item in bo.Arguments)
                {
                    // Only keys are validated here: identifier, number and string keys pass
                    // without their values being checked, nested object keys are checked
                    // recursively, array keys are accepted unchecked, spread and default keys are
                    // checked on their target or left side, and anything else throws.
                    if (!(item.LeftExpression is CodeIdentityExpression || item.LeftExpression is CodeNumberExpression
                        || item.LeftExpression is CodeStringExpression))
                    {
                        if (item.LeftExpression is CodeBlockObjectExpression)
                        {
                            CheckVariableName(item.LeftExpression);
                            continue;
                        }
                        if (item.LeftExpression is CodeBracketArrayExpression)
                            continue;
                        if (item.LeftExpression is CodeUnaryOperatorExpression)
                        {
                            var q = (CodeUnaryOperatorExpression)item.LeftExpression;
                            if (q.Operator == "...")
                            {
                                CheckVariableName(q.TargetExpression);
                                continue;
                            }
                        }
                        if (item.LeftExpression is CodeBinaryOperatorExpression)
                        {
                            var q = (CodeBinaryOperatorExpression) item.LeftExpression;
                            if (q.Operator == "=")
                            {
                                CheckVariableName(q.LeftExpression);
                                continue;
                            }
                        }
                        throw new Exception("Invalid Expression : " + exp);
                    }
                }
            }
            else if (exp is CodeBracketArrayExpression)
            {
                // Array patterns check each element with literals disallowed; empty slots and "="
                // defaults pass without further checks.
                foreach (var item in ((CodeBracketArrayExpression) exp).Arguments)
                {
                    CheckVariableName((CodeExpression) item);
                }
            }
            else if (exp is CodeEmptyItemExpression) {
            }
            else if (exp is CodeBinaryOperatorExpression && ((CodeBinaryOperatorExpression)exp).Operator == "=")
            {
            }
            else if (exp is CodeUnaryOperatorExpression)
            {
                // Spread is the only unary form allowed, and its target is checked recursively.
                var q = (CodeUnaryOperatorExpression)exp;
                if (q.Operator == "...")
                {
                    CheckVariableName(q.TargetExpression);
                    return;
                }
                else
                    throw new Exception("Invalid Expression : " + exp);
            }
            else
                throw new Exception("Invalid Expression : " + exp);
        }

        public override int ChildCount
        {
            // There are always two children, name then initializer; child 1 is null when there is
            // no initializer.
            get
            {
                return 2;
            }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
                return VariableName;
            else
                return InitExpression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            switch (index) {
                case 0:
                    // Replacing child 0 goes through the property setter, so the new name is
                    // validated like any other assignment.
                    VariableName = (CodeExpression) codeObj;
                    break;
                case 1:
                    InitExpression = (CodeExpression) codeObj;
                    break;
            }
        }

        public override void WriteCode(CodeWriter writer)
        {
            VariableName.WriteCode(writer);
            // Without an initializer only the name is written, such as "x"; otherwise the output
            // is "x=1".
            if (InitExpression != null)
            {
                writer.Write("=");
                InitExpression.WriteCode(writer);
            }
        }
    }
}
