namespace JScriptCodeDom
{
    /// <summary>
    /// Base of every node in the code tree. Children are reached by index through ChildCount,
    /// GetChild and SetChild; each node writes itself back as script through WriteCode.
    /// </summary>
    public abstract class CodeObject
    {
        public CodeObject Parent;
        public int CharIndex;
        public int LineNumber;

        public abstract void WriteCode(CodeWriter writer);

        public abstract int ChildCount { get; }

        protected abstract CodeObject GetChildInternal(int index);

        public abstract void SetChildInternal(int index, CodeObject codeObj);

        public CodeObject GetChild(int index)
        {
            return GetChildInternal(index);
        }

        /// <summary>
        /// Replaces a child and makes this node the new child's parent.
        /// </summary>
        public void SetChild(int index, CodeObject codeObj)
        {
            SetChildInternal(index, codeObj);
            if (codeObj != null)
                codeObj.Parent = this;
        }

        /// <summary>
        /// Sets Parent on every child below this node; null children are skipped.
        /// </summary>
        public void SetAsParentOfChildren()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                CodeObject child = GetChild(i);
                if (child == null)
                    continue;
                child.Parent = this;
                child.SetAsParentOfChildren();
            }
        }

        /// <summary>
        /// Fills LineNumber from CharIndex on this node and every node below it.
        /// </summary>
        public void SetLineNumberRecursive(CodeReader reader, int lineoffset)
        {
            LineNumber = reader.GetLineNumber(lineoffset, CharIndex);
            for (int i = 0; i < ChildCount; i++)
            {
                CodeObject child = GetChild(i);
                if (child != null)
                    child.SetLineNumberRecursive(reader, lineoffset);
            }
        }

        /// <summary>
        /// The node written as compact script.
        /// </summary>
        public override string ToString()
        {
            CodeWriter writer = new CodeWriter();
            WriteCode(writer);
            return writer.ToString();
        }
    }
}
