/// <summary>
/// A callback that receives a single bool result.
/// </summary>
public delegate void MyObnenixFunc(bool result);
