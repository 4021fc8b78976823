/*
 * Serializable data holder for one source-text response: the source text plus its collection of
 * response items, edited through ParagraphTypeEditor and shown as the item count, for example "3
 * words total".
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Evsanor.IIEditor.Framework;
namespace Evsanor.IIEditor.Components {
    [Serializable]
    [Editor(typeof(ParagraphTypeEditor), typeof(UITypeEditor))]
    public class MultipleSourceResponse {
        private string _sourceText = string.Empty;
        public string SourceText {
            get { return _sourceText; }
            set { _sourceText = value; }
        }
        private ResponseItemCollection _responseItems = new ResponseItemCollection();
        public ResponseItemCollection ResponseItems
        {
            get { return _responseItems; }
            set { _responseItems = value; }
        }
        public override string ToString() {
            return string.Format("{0} words total", _responseItems.Count);
        }
    }
}
