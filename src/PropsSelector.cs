/*
 * Selects props related to a given prop. It starts from every prop in the world and passes the set
 * through each configured filter in order. Each filter gets the source prop and the previous
 * filter's output.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class IPropsByPropsFilter
{
    protected IPropsByPropsFilter() { }

    public abstract IEnumerable<PropsEntity> ApplyFilter(PropsEntity inProp, IEnumerable<PropsEntity> inProps);
}

public class PropsByPropsSelector
{
    [SerializeField]
    private IPropsByPropsFilter[] filters;

    public IEnumerable<PropsEntity> SelectBy(PropsEntity prop)
    {
        var roomProps = R.game.world.AllProps;
        foreach (var filter in filters)
        {
            roomProps = filter.ApplyFilter(prop, roomProps);
        }
        return roomProps;
    }
}
