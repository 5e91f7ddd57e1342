/*
 * Template-literal node: StringExpression is the leading text, and each item adds an interpolated
 * expression followed by its suffix text. WriteCode writes an untagged template as a chain of
 * concat calls. ToExpression turns a tagged template into a call of the tag, passing a strings
 * array (optionally carrying a raw array and routed through the per-site cache helper) followed by
 * the interpolated values. Children are the items' expressions and suffixes; the leading text is
 * not a child.
 */
using System;
using System.Collections.Generic;

namespace JScriptCodeDom
{
    public class CodeStringTemplateExpression : CodeExpression
    {
        public List<CodeStringTemplateItem> Items = new List<CodeStringTemplateItem>();
        public CodeExpression StringExpression;
        // 模板字面量的 raw 形式: 组装时与每个后缀的 raw 组成 raw 数组并挂到模板对象的 .raw 上
        public string StringRaw;
        // 标签模板按调用站点缓存冻结模板对象的 helper 名称与源码
        public const string TaggedTemplateHelperName = "_$jsoTT";
        /// <summary>
        /// ToExpression refers to the helper only by name, so this source has to appear in the
        /// output and run before any such call does.
        /// </summary>
        public const string TaggedTemplateHelperSource = "var _$jsoTT=(function(){var c={};return function(i,k){var v=c[i];if(v)return v;if(k&&k.raw)Object.freeze(k.raw);c[i]=Object.freeze(k);return c[i];};})();";

        // 把模板字面量转换成函数调用形式：
        //   没有标签: 原样返回
        //   有标签  : val(模板数组 加上 剩余的插值)
        // 组装出来的数组形如 ["a","b","c"] 作为第一个参数传给标签函数
        public CodeExpression ToExpression(CodeExpression templateCall)
        {
            // Site id 0 skips the cache helper, so each evaluation builds a fresh strings array.
            return ToExpression(templateCall, 0);
        }

        // siteId 大于 0 时走 _$jsoTT(siteId, strings) 路径，让不同调用站点各有独立缓存
        public CodeExpression ToExpression(CodeExpression templateCall, int siteId)
        {
            if (templateCall == null)
                return this;

            CodeExpressionCollection ps = new CodeExpressionCollection();

            // 组装字符串数组
            CodeExpression[] exps = new CodeExpression[this.Items.Count + 1];
            // For tag`a${x}b${y}c` the strings array is ["a","b","c"]: the leading text, then each
            // item's suffix in order.
            exps[0] = StringExpression;
            for (int i = 0; i < this.Items.Count; i++)
            {
                exps[i + 1] = Items[i].SuffixExpression;
            }
            CodeExpression val = new CodeBracketArrayExpression(new CodeExpressionCollection(exps));

            // raw 数组: 任一项缺少 raw 时不挂 raw
            CodeExpression[] rexps = new CodeExpression[this.Items.Count + 1];
            // The raw array is built from StringRaw and every SuffixRaw, using empty strings for
            // missing parts, but it is attached only when none of them was null.
            bool rawAllPresent = this.StringRaw != null;
            rexps[0] = new CodeStringExpression(this.StringRaw ?? "");
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (Items[i].SuffixRaw == null)
                    rawAllPresent = false;
                rexps[i + 1] = new CodeStringExpression(Items[i].SuffixRaw ?? "");
            }
            // 直接在字面量数组上用 Object.defineProperty 挂上 raw，返回同一个数组对象自身
            if (rawAllPresent)
            {
                CodeBlockObjectExpression raw = new CodeBlockObjectExpression();
                CodeBlockObjectItemExpression item = new CodeBlockObjectItemExpression();
                item.LeftExpression = new CodeIdentityExpression("value");
                item.RightExpression = new CodeBracketArrayExpression(new CodeExpressionCollection(rexps));
                raw.Arguments.Add(item);
                CodeExpressionCollection rargs = new CodeExpressionCollection();
                rargs.Add(val);
                rargs.Add(new CodeStringExpression("raw"));
                rargs.Add(raw);
                // With raw present, the first argument takes the form
                // Object.defineProperty(strings,"raw",{value:rawArray}).
                val = new CodeFunctionCallExpression(new CodeMemberAccessExpression(new CodeIdentityExpression("Object"), new CodeIdentityExpression("defineProperty")), rargs);
            }

            // siteId 大于 0 时：把模板数组交给站点缓存 helper，让同一个调用点共享
            // 一个冻结的模板对象
            if (siteId > 0)
            {
                CodeExpressionCollection hargs = new CodeExpressionCollection();
                hargs.Add(new CodeNumberExpression(siteId.ToString()));
                hargs.Add(val);
                // With site id 3 the first argument becomes _$jsoTT(3,strings), and the whole call
                // reads tag(_$jsoTT(3,...),x,y).
                val = new CodeFunctionCallExpression(new CodeIdentityExpression(TaggedTemplateHelperName), hargs);
            }

            ps.Add(val);
            foreach (var it in this.Items)
            {
                // A comma expression is parenthesized, or its parts would become separate arguments.
                ps.Add(it.InnerExpression is CodeCommaExpression ? new CodeQuoteExpression(it.InnerExpression) : it.InnerExpression);
            }

            // The strings array comes first, then one value per item in order, matching the
            // argument order JavaScript uses for tagged templates.
            return new CodeFunctionCallExpression(templateCall, ps);
        }
        public override void WriteCode(CodeWriter writer)
        {
            // A template without interpolations is written as just its leading string.
            if (Items.Count == 0) {
                this.StringExpression.WriteCode(writer);
            } else {
                writer.Write("(");
                // A leading expression that is not a plain string literal gets extra parentheses
                // so ".concat" applies to all of it.
                if (!(StringExpression is CodeStringExpression))
                    writer.Write("(");
                this.StringExpression.WriteCode(writer);
                if (!(StringExpression is CodeStringExpression))
                    writer.Write(")");
                // For `a${x}b` this writes ("a".concat(x,"b")); each further item appends another
                // .concat call.
                foreach (var item in Items) {
                    writer.Write(".concat(");
                    bool hasBracket = (item.InnerExpression is CodeCommaExpression);
                    if (hasBracket)
                        writer.Write("(");
                    item.InnerExpression.WriteCode(writer);
                    if (hasBracket)
                        writer.Write(")");
                    // 结尾串为空则生成的代码带不带都无所谓，给个判断
                    CodeStringExpression suffix = item.SuffixExpression as CodeStringExpression;
                    // An empty string suffix is left out, so `a${x}` writes ("a".concat(x)); a
                    // suffix that is not a string literal is always written.
                    if (suffix == null || !string.IsNullOrEmpty(suffix.Value))
                    {
                        writer.Write(",");
                        item.SuffixExpression.WriteCode(writer);
                    }
                    writer.Write(")");
                }
                writer.Write(")");
            }
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            // Each item has two children, its expression at the even index and its suffix at the
            // odd one, so index 3 is the second item's suffix.
            var item = Items[index / 2];
            if (index % 2 == 0)
                item.InnerExpression = (CodeExpression) codeObj;
            else
                item.SuffixExpression = (CodeExpression) codeObj;
        }

        protected override CodeObject GetChildInternal(int index)
        {
            var item = Items[index / 2];
            if (index % 2 == 0)
                return item.InnerExpression;
            else
                return item.SuffixExpression;
        }

        public override int ChildCount
        {
            get
            {
                return Items.Count * 2;
            }
        }
    }
}
