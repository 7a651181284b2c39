using System.Collections;
using UnityEngine;

/// <summary>
/// Dialogue window: one line at a time (a face on the left or right, or none), each waiting for a
/// tap on tapButton; a question waits for a tap on one of its answer buttons.
/// </summary>
public class Chat : MonoBehaviour
{
	public enum Side
	{
		None,
		Left,
		Right
	}

	public string face;
	public Side side;
	public string text;
	public string[] answers;
	public PPButtonBase tapButton;
	public PPButtonBase[] answerButtons;

	private bool _tapped;

	public int lastAnswer { get; private set; }

	public static Chat Open()
	{
		var go = new GameObject("Chat");
		var chat = go.AddComponent<Chat>();
		// The chat object itself is the tap button, so any tap on it ends the current line.
		chat.tapButton = go.AddComponent<PPButtonBase>();
		chat.tapButton.Tap = chat.OnTap;
		return chat;
	}

	public IEnumerator SpeakLeft(string face, string text)
	{
		return Speak(face, Side.Left, text);
	}

	public IEnumerator SpeakRight(string face, string text)
	{
		return Speak(face, Side.Right, text);
	}

	public IEnumerator SpeakEmpty(string text)
	{
		return Speak(null, Side.None, text);
	}

	/// <summary>
	/// Ends once an answer button is tapped, leaving its index in lastAnswer. With no answers there
	/// are no buttons, so it never ends.
	/// </summary>
	public IEnumerator Question(string text, params string[] answers)
	{
		this.text = text;
		this.answers = answers;
		answerButtons = new PPButtonBase[answers.Length];
		for (int i = 0; i < answers.Length; i++)
		{
			var button = new GameObject("Answer" + i);
			button.transform.parent = transform;
			answerButtons[i] = button.AddComponent<PPButtonBase>();
			answerButtons[i].Tap = OnAnswerTap;
		}
		// Reset before the wait, so an answer to an earlier question cannot end this one at once.
		lastAnswer = -1;
		while (lastAnswer < 0)
		{
			yield return null;
		}
		for (int i = 0; i < answerButtons.Length; i++)
		{
			Destroy(answerButtons[i].gameObject);
		}
		answerButtons = null;
		this.answers = null;
	}

	public IEnumerator Close()
	{
		Destroy(gameObject);
		yield break;
	}

	private IEnumerator Speak(string face, Side side, string text)
	{
		this.face = face;
		this.side = side;
		this.text = text;
		answers = null;
		// Cleared so that a tap on an earlier line does not skip this one.
		_tapped = false;
		while (!_tapped)
		{
			yield return null;
		}
	}

	private void OnTap(PPButtonBase button)
	{
		_tapped = true;
	}

	private void OnAnswerTap(PPButtonBase button)
	{
		// IndexOf gives -1 for a button that is not in the array, which keeps the question
		// waiting.
		lastAnswer = System.Array.IndexOf(answerButtons, button);
	}
}
