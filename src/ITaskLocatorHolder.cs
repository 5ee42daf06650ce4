/*
 * Pairs a task locator with the task holder it belongs to.
 */
using UnityEngine;

public interface ITaskLocatorHolder
{
    TaskLocator Locator { get; }
    ITaskHolder Holder { get; }
}
