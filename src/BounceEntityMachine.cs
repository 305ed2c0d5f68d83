/*
 * Wraps a BounceEntity in the base VGameObjectMachine without adding behavior.
 */
using DG.Tweening;
using UnityEngine;
using Dalmevia;

public class BounceEntityMachine : VGameObjectMachine
{
    public BounceEntityMachine(BounceEntity entity) : base(entity)
    {
    }
}
