/// <summary>
/// Two named encoding choices: Base64 and Rijndael.
/// </summary>
public enum EncodingType
{
	Base64,
	Rijndael
}
