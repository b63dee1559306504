/// <summary>
/// Parts of a pooled object that go back to their first state when it returns to the pool.
/// </summary>
public interface IPooledResettable
{
    void ResetSettings();
}
