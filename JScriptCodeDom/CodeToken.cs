/*
 * A value-type lexical token holding its kind, its text, the quote character for strings and
 * optional raw source text. Equality, inequality and hashing look only at Type and Value, so two
 * string tokens that differ only in Quote or Raw compare equal.
 */
using System;

namespace JScriptCodeDom
{
	public struct CodeToken
	{
		public static CodeToken None
		{
			get {
				return new CodeToken(CodeTokenType.None);
			}
		}

		public CodeTokenType Type;
		public string Value;
		public char Quote;

		//用于转换回原始的代码
		public string Raw;

		public CodeToken(CodeTokenType type,string value,char argquote)
		{
			Type = type;
			Value = value;
			Quote = argquote;
			Raw = null;
		}

        public CodeToken(CodeTokenType type,string value)
		{
			Type = type;
			Value = value;
			// Constructors without a quote argument default it to a single quote, which ToCode
			// uses when it encodes a string token.
			Quote = '\'';
			Raw = null;
		}

		public CodeToken(CodeTokenType type)
		{
			Type = type;
			Value = null;
			Quote = '\'';
			Raw = null;
		}

		public string ToCode()
		{
			// Only string tokens are re-encoded with their quote, and every other type returns
			// Value as it is.
			if(Type == CodeTokenType.String)
				return CodeWriter.EncodeJScriptString(Value,Quote);
			return Value;
		}

		public override string ToString()
		{
			return Type.ToString() + (Value == null ? "" : ":" + Value);
		}

		public override bool Equals(object obj)
		{
			if(obj is CodeToken) {

				CodeToken ct = (CodeToken)obj;
				return ct.Type == Type && ct.Value == Value;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// The hash uses the same text as ToString, for example 'String:abc', so it depends
			// only on the two fields that Equals compares.
			return (Type.ToString() + (Value == null ? "" : ":" + Value)).GetHashCode();
		}

		public static bool operator ==(CodeToken ct1,CodeToken ct2)
		{
			return ct1.Type == ct2.Type && ct1.Value == ct2.Value;
		}

		public static bool operator !=(CodeToken ct1,CodeToken ct2)
		{
			return ct1.Type != ct2.Type || ct1.Value != ct2.Value;
		}
	}
}
