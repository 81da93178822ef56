// Stand-in for the UniClipboard plug-in (system clipboard access): the copied text is kept in memory.
public static class UniClipboard
{
    static string _text = "";

    public static void SetText(string text)
    {
        _text = text ?? "";
    }
}
