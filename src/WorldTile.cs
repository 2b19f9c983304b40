using UnityEngine;

/// <summary>
/// One spot of the world map where a wandering guest can stand (from Data/FirstWorldCharPos or
/// Data/SecondWorldCharPos); empty while no guest stands on it or walks to it.
/// </summary>
public class WorldTile
{
	private Vector3 m_Pos;
	private bool m_Empty;

	public WorldTile(Vector3 pos, bool empty)
	{
		m_Pos = pos;
		m_Empty = empty;
	}

	public Vector3 GetPos()
	{
		return m_Pos;
	}

	public bool GetEmpty()
	{
		return m_Empty;
	}

	public void SetEmpty(bool empty)
	{
		m_Empty = empty;
	}
}
