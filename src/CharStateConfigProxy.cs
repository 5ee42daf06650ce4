/*
 * A config that forwards every overridden property to whatever config TableProxy returns for this
 * instance. The lookup is repeated on each read, so the values reflect the table at the moment of
 * access.
 */
using System.Collections.Generic;
using UnityEngine;
using Balance;

public class CharStateConfigProxy : CharStateConfig
{
    CharStateConfig Current { get { return TableProxy.Instance.Get(this); } }

    public override bool CanMove { get { return Current.CanMove; } }
    public override bool CanSelect { get { return Current.CanSelect; } }
    public override bool CanControl { get { return Current.CanControl; } }
    public override List<Task> Tasks { get { return Current.Tasks; } }
    public override ICharacterModifyAction[] OnStateEnterActions { get { return Current.OnStateEnterActions; } }
    public override ICharacterModifyAction[] OnStateExitActions { get { return Current.OnStateExitActions; } }
}
