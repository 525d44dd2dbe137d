/// <summary>
/// Callback delegates: one taking no arguments, one taking a single typed value.
/// </summary>
public delegate void ST_Event();

public delegate void ST_Event<T>(T iValue);
