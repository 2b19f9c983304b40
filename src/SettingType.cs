/// <summary>
/// Nine setting keys, valued 0 to 8 in the order declared.
/// </summary>
public enum SettingType
{
	Database,
	FaceBookSendCoolTime,
	FaceBookSendCount,
	MaxEnergy,
	EnergyChargingTime,
	MasterPerfectScore,
	MasterGoodScore,
	AdsCoolTime,
	SleepTime
}
