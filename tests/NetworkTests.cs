// The rules the game-server exchange rests on: the request signature, the cipher, the saved hashes, the command table and the errors Network answers itself.
using System;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	[Fact]
	public void RequestSignsItsValuesInInsertionOrder()
	{
		// Generator fills m_szHash from the values inserted before it.
		var request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString("key", "session_key");
		request.JsonInsertInt(3, "area_id");
		request.JsonInsertString("abc", "trigger");
		request.Generator();
		// m_szHash keeps the insertion order, not key order: session_key, area_id, trigger.
		Assert.Equal(new[] { "key", "3", "abc" }, request.m_szHash);
		// The signature is the SHA-1 of the values joined by '|'.
		Assert.Equal("74f55a49e994f9980f968ad8eb5fe13c03de11e6", Crypt.SHA1_HASH(string.Join("|", request.m_szHash)));
		// A second value under an existing key throws, so each key can be inserted once per
		// request.
		Assert.Throws<ArgumentException>(() => request.JsonInsertInt(4, "area_id"));
	}

	[Fact]
	public void RijndaelUsesA256BitBlockAndRoundTrips()
	{
		Crypt.SetKey("0123456789abcdef0123456789abcdef");
		Crypt.SetIv("00000000000000000000000000000000");
		string sealedText = Crypt.EncryptRJ256("{\"result\":0}");
		// The 12-byte JSON fits one 32-byte block, while a 32-byte input comes out as 64 bytes: a
		// full block is added when the input fills its block exactly.
		Assert.Equal(32, Convert.FromBase64String(sealedText).Length);
		Assert.Equal(64, Convert.FromBase64String(Crypt.EncryptRJ256(new string('x', 32))).Length);
		Assert.Equal("{\"result\":0}", Crypt.DecryptRJ256(sealedText));
		Assert.Equal("{\"result\":0}", Crypt.DecryptRJ256FromKey(sealedText, "0123456789abcdef0123456789abcdef", "00000000000000000000000000000000"));
		Assert.Equal("한글", Crypt.DecodeFrom64(Crypt.EncodeTo64("한글")));
	}

	[Fact]
	public void ASavedHashMatchesOnlyTheServersCurrentOne()
	{
		LocalData.Instance.SetServerHashs(JSONNode.Parse("[{\"area\":\"Common\",\"QUEST\":\"q1\"},{\"area\":\"A_0003\",\"STAGES\":\"s1\"}]"));
		// Nothing is saved yet, so even a hash the server lists does not match.
		Assert.False(LocalData.Instance.CompareHash(HashItems.QUEST));
		// AreaItems.None pairs with the server's Common entry, which the one-argument CompareHash
		// reads.
		LocalData.Instance.Save(AreaItems.None, HashItems.QUEST, JSONNode.Parse("[]"));
		LocalData.Instance.Save(AreaItems.A_0003, HashItems.STAGES, JSONNode.Parse("[{\"stage\":1,\"score\":10,\"star\":2}]"));
		Assert.True(LocalData.Instance.CompareHash(HashItems.QUEST));
		Assert.True(LocalData.Instance.CompareHash(AreaItems.A_0003, HashItems.STAGES));
		// The server list has no ITEMS hash for A_0003, so nothing can match it.
		Assert.False(LocalData.Instance.CompareHash(AreaItems.A_0003, HashItems.ITEMS));

		// A new start reads the saved hashes back; a changed table on the server no longer matches.
		Engine.Reset();
		// Engine.Reset leaves the data folder as it was, so the saved tables and hashes are still
		// on disk.
		LocalData.Instance.SetServerHashs(JSONNode.Parse("[{\"area\":\"Common\",\"QUEST\":\"q2\"},{\"area\":\"A_0003\",\"STAGES\":\"s1\"}]"));
		Assert.False(LocalData.Instance.CompareHash(HashItems.QUEST));
		Assert.True(LocalData.Instance.CompareHash(AreaItems.A_0003, HashItems.STAGES));
		Assert.Equal(10, LocalData.Instance.Load(AreaItems.A_0003, HashItems.STAGES)[0]["score"].AsInt);
	}

	[Fact]
	public void EveryCommandHasAServerPath()
	{
		var model = new GameObject("ModelManager").AddComponent<ModelManager>();
		foreach (string name in new[] { "MakeUrl", "CheckUrl" })
			typeof(ModelManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, null);
		foreach (Cmds cmd in Enum.GetValues(typeof(Cmds)))
			Assert.False(string.IsNullOrEmpty(model.GetServerPath(cmd)), cmd.ToString());
		Assert.Equal(EncodingType.Rijndael, model.GetEncoding(Cmds.USER_INFO));
	}

	static Request Queued(Cmds cmd, Action<int> answered)
	{
		var request = new GameObject("Request").AddComponent<Request>();
		request.m_nCmd = cmd;
		// The callback reads only the answer's result field.
		request.RecvFun = r => answered(r.GetRecvBuf()["result"].AsInt);
		return request;
	}

	[Fact]
	public void NetworkAnswersAnAddresslessOrDuplicateCommandItself()
	{
		int sent = 0;
		WebHosts.Served += (q, a) => sent++;
		var answers = new System.Collections.Generic.List<int>();
		Request first = Queued(Cmds.USER_INFO, answers.Add);
		Request second = Queued(Cmds.USER_INFO, answers.Add);
		Network.Instance.Push(first);
		Network.Instance.Push(second);
		// The duplicate is refused at once, before any frame, while the first waits.
		Assert.Equal((int)Network.NETWORK_STATE.ERROR, second.GetState());
		Assert.Equal((int)Network.NETWORK_STATE.WAIT, first.GetState());
		Frames(5);
		Assert.Equal(new[] { (int)Errors.NOT_FOUND, (int)Errors.NOT_FOUND }, answers);
		// No request reached the server hosts: Network wrote both NOT_FOUND answers itself.
		Assert.Equal(0, sent);
		// Both request objects are destroyed once answered.
		Assert.True(first == null && second == null);
	}
}
