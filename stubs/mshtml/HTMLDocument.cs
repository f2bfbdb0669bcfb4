// Stand-in for the MSHTML interop that Windows supplies, compiled only off Windows so that
// GameWindow builds here. It holds only what GameWindow calls; the page it styles exists only
// in the real browser on Windows.
namespace mshtml
{
    public interface HTMLDocument
    {
        HTMLElement documentElement { get; }
        HTMLElement body { get; }
    }

    public interface HTMLElement
    {
        HTMLStyle style { get; }
        void setAttribute(string name, object value, int flags);
    }

    public interface HTMLStyle
    {
        string overflow { get; set; }
    }
}
