/*
 * Callback signature that receives a JSON result and an Errors value.
 */
using SimpleJSON;

public delegate void DoneFunc(JSONNode output, Errors error);
