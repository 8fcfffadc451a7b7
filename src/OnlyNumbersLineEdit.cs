/*
 * Limits a line edit to a signed decimal number. Each time the text changes, it is rebuilt from
 * the characters that are allowed.
 */
using Godot;

public partial class OnlyNumbersLineEdit : LineEdit
{
	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		TextChanged += OnTextChanged;
	}

	private void OnTextChanged(string newText)
	{
		string filteredText = "";
		bool hasDecimalSeparator = false;
		bool hasNegativeSign = false;

		for (int i = 0; i < newText.Length; i++)
		{
			char currentChar = newText[i];

			// A minus is kept only in first position, and only the first dot is kept. For example,
			// '1-2.3.4' becomes '12.34'.
			if (currentChar == '-' && i == 0 && !hasNegativeSign)
			{
				hasNegativeSign = true;
				filteredText += currentChar;
			}
			else if (currentChar == '.' && !hasDecimalSeparator)
			{
				hasDecimalSeparator = true;
				filteredText += currentChar;
			}
			else if (char.IsDigit(currentChar))
			{
				filteredText += currentChar;
			}
		}

		// Text is written back only when a character was dropped, so input that is already valid
		// is left as it is.
		if (filteredText != newText)
		{
			Text = filteredText;
		}
	}

}
