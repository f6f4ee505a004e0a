/// <summary>
/// Implementers provide two parameterless hooks, one for entering and one for exiting a pool.
/// </summary>
public interface IPoolable{
    void OnEnterPool();
    void OnExitPool();
}
