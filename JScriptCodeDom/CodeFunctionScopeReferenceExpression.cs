namespace JScriptCodeDom
{
    // called by non-member function expression that want a local name actually like
    // var self = function (){
    //    self.someMember = 11;
    // };

    public class CodeFunctionScopeReferenceExpression : CodeIdentityExpression
    {
        /// <summary>
        /// Stored but not read in this class.
        /// </summary>
        string _type;

        public CodeFunctionScopeReferenceExpression(string type)
            : base(type)
        {
            _type = type;
        }
    }
}
