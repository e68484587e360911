// An element of the reasoner pane's query lists (missing from the first commit): a query text.
namespace FluentEditor2015
{
    public class Element
    {
        public string Text { get; set; }
    }
}
