/*
 * Keeps a number as source text and passes it to the writer's number-specific output method
 * instead of writing it raw; it has no children.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeNumberExpression : CodeExpression
    {
        public string Value;

        public CodeNumberExpression(string num)
        {
            // The text is stored as given, with no parsing or validation.
            Value = num;
        }

        public override void WriteCode(CodeWriter writer)
        {
            writer.WriteNumberExpression(Value);
        }
 
        
        #region Child Helper Methods

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }
    
        public override int ChildCount { get { return 0; } }

        #endregion
    }
}
