/*
 * Empty component type through which StartWindowsController instantiates its provider prefab and
 * reads its IStartWindowProvider components.
 */
using UnityEngine;

public class StartWindowProviders : MonoBehaviour
{
}
