// An element of the reasoner pane's query lists: a query text.
namespace FluentEditor2015
{
    public class Element
    {
        public string Text { get; set; }
    }
}
