/*
 * Describes a service call's outcome: a message, an error flag with an optional exception and
 * inner result, and up to three typed values through the generic layers.
 */
using System;

namespace PeldaNia.Domain.Services.Interfaces;

public interface IServiceResult {
  string Message { get; }
  bool HasError { get; }
  IServiceResult InnerResult { get; }
  Exception Error { get; }
}

public interface IServiceResult<T> : IServiceResult {
  T Value { get; }
}

public interface IServiceResult<T, T1> : IServiceResult<T> {
  T1 ExtraValue1 { get; }
}

public interface IServiceResult<T, T1, T2> : IServiceResult<T, T1> {
  T2 ExtraValue2 { get; }
}
