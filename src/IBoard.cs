/// <summary>
/// Contract for setting a text value and reading it back as a string.
/// </summary>
internal interface IBoard
{
	void SetText(string str);
	string GetText();
}
