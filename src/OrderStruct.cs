using Kernys.Bson;
using SimpleJSON;

/// <summary>
/// One order row of a stage ("orders" of a stage in MySource_A_xxxx): how many customer orders
/// it stands for. Row: {"order_count"}; a row without it counts as one order.
/// </summary>
public class OrderStruct
{
	private int m_OrderCount;

	public OrderStruct(JSONNode node)
	{
		m_OrderCount = 1;
		if (node["order_count"].GetType().Name == "JSONData")
		{
			m_OrderCount = node["order_count"].AsInt;
		}
	}

	public OrderStruct(BSONObject node)
	{
		m_OrderCount = StaticRow.Int(node, "order_count", 1);
	}

	public	int	OrderCount	{
		get			{ return m_OrderCount;	}
	}
}
