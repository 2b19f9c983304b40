/// <summary>
/// Callback signature that receives a Request.
/// </summary>
public delegate void DeleFunc(Request request);
