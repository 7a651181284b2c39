// Stands in for the studio framework's text helpers.
using System.Text;

public static class PPText
{
	// Breaks lines at spaces so each stays within width characters where its words allow.
	public static string Wrap(string text, int width)
	{
		if (text == null || width <= 0)
		{
			return text;
		}
		var result = new StringBuilder();
		var lines = text.Split('\n');
		for (var i = 0; i < lines.Length; i++)
		{
			if (i > 0)
			{
				result.Append('\n');
			}
			var length = 0;
			foreach (var word in lines[i].Split(' '))
			{
				if (length > 0 && length + 1 + word.Length > width)
				{
					result.Append('\n');
					length = 0;
				}
				else if (length > 0)
				{
					result.Append(' ');
					length++;
				}
				result.Append(word);
				length += word.Length;
			}
		}
		return result.ToString();
	}

	public static bool IsNullOrWhiteSpace(string value)
	{
		return string.IsNullOrWhiteSpace(value);
	}

	// Russian plural: 1, 21 -> form1; 2-4, 22-24 -> form2; 0, 5-20, 11-14 -> form5.
	public static string Decline(int number, string form1, string form2, string form5)
	{
		var n = System.Math.Abs(number) % 100;
		if (n >= 11 && n <= 14)
		{
			return form5;
		}
		n %= 10;
		return n == 1 ? form1 : n >= 2 && n <= 4 ? form2 : form5;
	}
}
