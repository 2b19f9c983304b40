public enum MachineItems
{
	M_8001 = 8001,
	M_9001 = 9001,
	M_13001 = 13001,
	M_17004 = 17004
}
