/*
 * Typed collections for the code tree, all built on CollectionBase so every element must be a
 * CodeObject. The statement collection adds ordering helpers. DirectivePrologueLength counts the
 * leading directive strings, and InsertPriority uses that count to place prioritized statements
 * after the prologue, from highest to lowest priority.
 */
using System;
using System.Collections.Generic;

namespace JScriptCodeDom
{
    public class CodeObjectCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// CollectionBase calls this before inserting, setting or removing through List. A null
        /// value raises ArgumentNullException and any non-CodeObject raises ArgumentException.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (value is CodeObject) return;
            if (value == null) throw new ArgumentNullException("value");
            throw new ArgumentException("value is not CodeObject", "value");
        }
        public CodeObject this[int index]
        {
            get { return (CodeObject)List[index]; }
            set { List[index] = value; }
        }
    }
    public class CodeCommentCollection : CodeObjectCollection
    {
        public void Add(CodeComment comment)
        {
            List.Add(comment);
        }
    }
    public class CodeExpressionCollection : CodeObjectCollection
    {
        public CodeExpressionCollection()
        {
        }
        public CodeExpressionCollection(params CodeExpression[] exps)
        {
            // A null or empty argument list leaves the collection empty.
            if (exps == null || exps.Length == 0) return;
            foreach (CodeExpression e in exps) List.Add(e);
        }
        public void Add(CodeExpression expression)
        {
            List.Add(expression);
        }
        public void Remove(CodeExpression expression)
        {
            List.Remove(expression);
        }
    }
    public class CodeArgumentCollection : CodeExpressionCollection
    {
        public CodeArgumentCollection()
        {
        }
    }
    public class CodeStatementCollection : CodeObjectCollection
    {
        public void Add(CodeStatement statement)
        {
            List.Add(statement);
        }
        public void Insert(int index, CodeStatement statement)
        {
            List.Insert(index, statement);
        }
        public bool Remove(CodeStatement statement)
        {
            int index = List.IndexOf(statement);
            if (index == -1) return false;
            List.RemoveAt(index);
            return true;
        }
        public int IndexOf(CodeStatement statement)
        {
            return List.IndexOf(statement);
        }
        /// <summary>
        /// Places the statement before the first one after the prologue that has a lower priority,
        /// so equal priorities keep their insertion order. Example: with one directive followed by
        /// priorities 5, 3, 1, inserting priority 3 lands at index 3, just before the 1. If no
        /// lower priority exists, the statement is appended.
        /// </summary>
        public void InsertPriority(int priority, CodeStatement cvds)
        {
            cvds._priority = priority;

            int dpl = DirectivePrologueLength();
            for (int c = dpl; c < List.Count; c++)
            {
                if ((List[c] as CodeStatement)._priority < cvds._priority)
                {
                    this.Insert(c, cvds);
                    return;
                }
            }
            this.Add(cvds);
        }
        /// <summary>
        /// Counts leading expression statements whose expression is a string marked as a directive,
        /// stopping at the first statement that is not one; an empty list gives 0.
        /// </summary>
        public int DirectivePrologueLength() 
        {
            int i = 0;
            for (; i < List.Count; i++)
            {
                CodeExpressionStatement ces = List[i] as CodeExpressionStatement;
                if (ces == null) break;
                CodeStringExpression cs = ces.Expression as CodeStringExpression;
                if (cs == null || !cs.IsDirective) break;
            }
            return i;
        }

    }
    public class CodeCaseStatementCollection : CodeStatementCollection
    {
        public void Add(CodeCaseStatement codecase)
        {
            this.List.Add(codecase);
        }
    }
    public class CodeVariableDeclarationExpressionCollection : CodeExpressionCollection
    {
        public void Add(CodeVariableDeclarationExpression expression)
        {
            List.Add(expression);
        }
        /// <summary>
        /// Marked obsolete as an error, so a call compiled with a plain CodeExpression fails. It
        /// only hides the base Add, which stays reachable through a base-typed reference.
        /// </summary>
        [Obsolete("Must pass CodeVariableDeclarationExpression", true)]
        public new void Add(CodeExpression expression)
        {
            this.List.Add(expression);
        }
    }
}
