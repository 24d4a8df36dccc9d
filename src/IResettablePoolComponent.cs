/// <summary>
/// A pooled component bound to a PrefabPool under a key, and told when it is fetched or stored.
/// </summary>
public interface IResettablePoolComponent
{
    void BindToPool(PrefabPool pool, string poolKey);
    void OnFetch();
    void OnStore();
    bool ReturnToPool();
}
