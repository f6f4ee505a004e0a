/// <summary>
/// Two delegate types, a parameterless bool-returning condition and a parameterless void event.
/// </summary>
public delegate bool TransitonCondition();
public delegate void StateEvent();
