// The small scripts the jobs rest on: the intro's typing text, the saved-number encoding and the coin-effect curve.
using UnityEngine;
using Xunit;

/// <summary>
/// TypingString, MemEnc and Bezier are each built on a bare GameObject and driven by Engine.Frame
/// alone, with no host and no played commands.
/// </summary>
public class CoreScriptTests : GameTest
{
	[Fact]
	public void TypingRevealsAColourTagInOneStep()
	{
		var typing = new GameObject("Typing").AddComponent<TypingString>();
		typing.SetOrgString("a[ff0000]b");
		var seen = new System.Collections.Generic.List<string> { typing.GetTypingString() };
		for (int i = 0; i < 30; i++)
		{
			Engine.Frame();
			// Only changes are recorded, so the list holds the distinct states in order however
			// many frames each one lasts; four entries mean the bracketed colour tag arrived in a
			// single step.
			if (typing.GetTypingString() != seen[seen.Count - 1]) seen.Add(typing.GetTypingString());
		}
		Assert.Equal(new[] { "", "a", "a[ff0000]", "a[ff0000]b" }, seen);
		Assert.True(typing.IsDoneTyping());
	}

	[Fact]
	public void MemEncKeepsNumbersAsTextAndReadsNullAsZero()
	{
		Assert.Equal("42", System.Text.Encoding.UTF8.GetString(MemEnc.SetInt(42)));
		Assert.Equal(-7, MemEnc.GetInt(MemEnc.SetInt(-7)));
		Assert.Equal(0, MemEnc.GetInt(null));
	}

	class Receiver : MonoBehaviour
	{
		public GameObject m_Done;
		void DoneBezierCurve(GameObject obj) { m_Done = obj; }
	}

	[Fact]
	public void BezierEndsAtItsEndPointThenCallsBackAndCleansUp()
	{
		var receiver = new GameObject("Receiver").AddComponent<Receiver>();
		var coin = new GameObject("Coin");
		var bezier = new GameObject("Bezier").AddComponent<Bezier>();
		bezier.InitBezier(receiver.gameObject, coin, new Vector2(0, 0), new Vector2(50, 100), new Vector2(100, 0), 0.25f);
		Frames(2);
		// (50,50) is the curve's midpoint for these points: 0.25·(0,0) + 0.5·(50,100) +
		// 0.25·(100,0).
		Assert.Equal(new Vector3(50, 50, 0), coin.transform.localPosition);
		Assert.Equal(0.8f, coin.transform.localScale.x, 3);
		Frames(2);
		Assert.Same(coin, receiver.m_Done);
		Frames(5);
		// Unity's == reports destroyed objects as null, so both the coin and the Bezier object are
		// gone.
		Assert.True(coin == null);
		Assert.True(bezier == null);
	}
}
