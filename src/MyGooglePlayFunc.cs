/// <summary>
/// A callback that receives a single bool result.
/// </summary>
public delegate void MyGooglePlayFunc(bool result);
