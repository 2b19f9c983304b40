/// <summary>
/// The ramen shop (A_0009). Besides the common kitchen (ThemeShop) it has the draft beer taps: one
/// RamenBeer per slot of the machine that pours S_9009; each pours a beer by itself and waits until
/// it is taken.
/// </summary>
public class RamenShop : ThemeShop
{
	private const int MAX_BEER = 3;

	public void InitRamenShop()
	{
		InitShop();
	}

	protected override void CreateMachine(MachineItems id, MachineStruct machine)
	{
		if (machine == null || !IsMachineOf(id, StuffItems.S_9009))
		{
			return;
		}

		int slot = 0;
		foreach (UnityEngine.GameObject obj in CreateMachineSlots(machine, MAX_BEER))
		{
			RamenBeer beer = obj.AddComponent<RamenBeer>();
			beer.InitRamenBeer(new MachineInfo(machine), slot++);
		}
	}
}
