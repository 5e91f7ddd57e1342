/*
 * Typed collections of code objects built on CollectionBase. The base class checks that every
 * stored item is a CodeObject, and each subclass adds a strongly typed Add for its element kind.
 * Case collections derive from statement collections, so they also get Insert.
 */
using System;
using System.Collections;

namespace JScriptCodeDom
{
    /// <summary>
    /// Base class for CodeObject collections
    /// </summary>
    public class CodeObjectCollection : CollectionBase
    {
        protected override void OnValidate(Object value)
        {
            // CollectionBase calls OnValidate before adding, inserting, setting or removing items.
            // Null gets ArgumentNullException, and any item that is not a CodeObject gets
            // ArgumentException.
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
            this.List.Add(comment);
        }
    }

    public class CodeExpressionCollection : CodeObjectCollection
    {
        public void Add(CodeExpression expression)
        {
            this.List.Add(expression);
        }
    }

    public class CodeStatementCollection : CodeObjectCollection
    {
        public void Add(CodeStatement statement)
        {
            this.List.Add(statement);
        }

        public void Insert(int index, CodeStatement statement)
        {
            this.List.Insert(index, statement);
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
            this.List.Add (expression);
        }

        /// <summary>
        /// Passing true makes any call to this overload a compile error, which keeps plain
        /// expressions out of a collection meant only for variable declarations.
        /// </summary>
        [Obsolete("Must pass CodeVariableDeclarationExpression", true)]
        public new void Add(CodeExpression expression)
        {
            this.List.Add(expression);
        }
    }
}
