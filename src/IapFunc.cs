/*
 * A callback type that takes one SimpleJSON node and returns nothing.
 */
using SimpleJSON;

public delegate void IapFunc(JSONNode json);
