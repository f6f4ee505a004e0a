/// <summary>
/// Implementers supply a string key, return data as object, and accept object data back.
/// </summary>
public interface ISavable{
    string SaveKey();
    object GetSaveData();
    void SetLoadData(object loadData);
}
