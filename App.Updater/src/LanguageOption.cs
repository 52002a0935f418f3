/*
 * A mutable holder for three language strings: a name, an append value and an order value. Each is
 * kept as plain text without parsing and starts as null.
 */
namespace App.Updater
{
    public class LanguageOption
    {
        private string _Language;
        private string _LanguageAppend;
        private string _LanguageOrder;

        public string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }
        public string LanguageAppend
        {
            get { return _LanguageAppend; }
            set { _LanguageAppend = value; }
        }
        public string LanguageOrder
        {
            get { return _LanguageOrder; }
            set { _LanguageOrder = value; }
        }
    }
}
