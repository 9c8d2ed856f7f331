/*
 * Reports the outcome of a service call as an optional exception, message and nested inner result.
 * Generic subclasses add a value and up to two extra values, and each level passes the shared
 * fields to its base constructor. All of these properties are get-only, so a result cannot change
 * after construction.
 */
using PeldaNia.Domain.Services.Interfaces;
using System;

namespace PeldaNia.Domain.Services;

public class ServiceResult : IServiceResult {
  public ServiceResult() { }
  public ServiceResult(Exception ex = null, string message = null, IServiceResult innerResult = null) {
    Error = ex;
    Message = message;
    InnerResult = innerResult;
  }
  public string Message { get; }
  /// <summary>
  /// Success is judged by Error alone: a result that has a message but no exception still counts as
  /// having no error.
  /// </summary>
  public bool HasError => Error != null;
  public IServiceResult InnerResult { get; }
  public Exception Error { get; }

  /// <summary>
  /// Fail builds the same object as the constructor, so calling it with no exception returns a
  /// result whose HasError is false.
  /// </summary>
  public static ServiceResult Fail(Exception ex = null, string message = null, IServiceResult innerResult = null) => new ServiceResult(ex, message, innerResult);
  public static ServiceResult<T> Create<T>(T result, Exception ex = null, string message = null, IServiceResult innerResult = null) => new ServiceResult<T>(result, ex, message, innerResult);
  public static ServiceResult Create() => new ServiceResult();
  /// <summary>
  /// No factory exists for the three-value type; callers construct ServiceResult&lt;T, T1, T2&gt;
  /// directly.
  /// </summary>
  public static ServiceResult<T, T1> Create<T, T1>(T result, T1 extra1, Exception ex = null, string message = null, IServiceResult innerResult = null) => new ServiceResult<T, T1>(result, extra1, ex, message, innerResult);
}

public class ServiceResult<T> : ServiceResult, IServiceResult<T> {
  public T Value { get; }

  public ServiceResult(T result, Exception ex = null, string message = null, IServiceResult innerResult = null) : base(ex, message, innerResult) {
    Value = result;
  }
}
public class ServiceResult<T, T1> : ServiceResult<T>, IServiceResult<T, T1> {
  public T1 ExtraValue1 { get; }

  public ServiceResult(T result, T1 extra1, Exception ex = null, string message = null, IServiceResult innerResult = null) : base(result, ex, message, innerResult) {
    ExtraValue1 = extra1;
  }
}
public class ServiceResult<T, T1, T2> : ServiceResult<T, T1>, IServiceResult<T, T1, T2> {
  public T2 ExtraValue2 { get; }

  public ServiceResult(T result, T1 extra1, T2 extra2, Exception ex = null, string message = null, IServiceResult innerResult = null) : base(result, extra1, ex, message, innerResult) {
    ExtraValue2 = extra2;
  }
}
