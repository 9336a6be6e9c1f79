using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Network.Tcp.PipesAndFilter
{
  /// <summary>
  /// Represents a series of IFilterOperation<TFilter> methods invocations.
  /// </summary>
  /// <typeparam name="TFilter">Sample : bool, bytes[], string, custum class</typeparam>
  public class Pipeline<TFilter>
  {
    /// <summary>
    /// Filters run in the order they are registered. A receiving pipeline must undo the sending
    /// steps in reverse order.
    /// </summary>
    private readonly List<IFilterOperation<TFilter>> _filterOperations = new List<IFilterOperation<TFilter>>();

    protected event Action<TFilter> PipeLineExecuteCompleted;

    /// <summary>
    /// Add the filter to the pipeline queue.
    /// </summary>
    /// <param name="filterOperation">Filter instance</param>
    public Pipeline<TFilter> Register(IFilterOperation<TFilter> filterOperation)
    {
      // Returns this so that registrations can be chained.
      _filterOperations.Add(filterOperation);
      return this;
    }
    /// <summary>
    /// Execution the queued filter.
    /// </summary>
    /// <param name="inputSource">Filtering Source</param>
    public virtual TFilter Execute(TFilter inputSource)
    {
      var current = inputSource;

      // Each filter receives the previous filter's output. With no filters registered, the input
      // comes back unchanged.
      current = _filterOperations.Aggregate(current, (current1, operation) => operation.Execute(current1));

      // Subscribers receive the final output, after every filter has run.
      if (PipeLineExecuteCompleted != null)
      {
        PipeLineExecuteCompleted(current);
      }
      
      return current;
    }
  }
}
