/*
 * Declares furniture as a prop typed by PropsEntity, adding no members of its own.
 */
using UnityEngine;

public class Furniture : IProps<PropsEntity>
{
}
