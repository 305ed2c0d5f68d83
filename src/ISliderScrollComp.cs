/*
 * Generic item contract; unlike IEndlessScrollComp, its refresh also takes an integer key.
 */
using UnityEngine;
using DentedPixel;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public interface ISliderScrollComp<T>
{
    void RefleshCompMessage(int key, T message);

    void RefleshMessageSelf();

    void DoRecycleItems();
}
