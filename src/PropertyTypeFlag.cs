/*
 * Bit flags for property scope, where GameAndActor is 1 | 2, which is 3, meaning both bits are
 * set.
 */
using System;

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0,
    Game = 1 << 0,
    Actor = 1 << 1,
    GameAndActor = 1 << 0 | 1 << 1
}
