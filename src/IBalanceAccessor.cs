/*
 * Looks up balance objects. It returns one by name, all of a type, or those of a derived type
 * within a base type, and the Type overload reports success as a bool with the object in an out
 * parameter.
 */
using System;
using System.Collections.Generic;
using Balance;
using UnityEngine;

public interface IBalanceAccessor
{
    string BalanceVersion { get; }
    string BalanceSourceWithVersion { get; }
    string BalanceDescription { get; }
    T GetBalanceObject<T>(string balanceObjectName) where T : BalanceObject;
    IList<T> GetBalanceObjects<T>() where T : BalanceObject;
    IList<TDerived> GetBalanceObjects<TDerived, T>() where TDerived : T where T : BalanceObject;
    bool GetBalanceObject(Type type, string balanceObjectName, out BalanceObject balanceObject);
}
