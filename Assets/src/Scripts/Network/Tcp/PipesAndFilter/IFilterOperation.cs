namespace Assets.Scripts.Network.Tcp.PipesAndFilter
{
    /// <summary>
    /// One step of a Pipeline: takes the previous step's output and returns its own.
    /// </summary>
    public interface IFilterOperation<T>
    {
        T Execute(T input);
    }
}
