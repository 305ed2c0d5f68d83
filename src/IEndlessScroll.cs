/*
 * Declares two contracts with no shared state: IEndlessScroll with three parameterless actions,
 * and IEndlessScrollComp<T>, whose items are refreshed from a T message.
 */
using UnityEngine;
using DentedPixel;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public interface IEndlessScroll
{
    void ResetItemPostion();
    void RefleshAllShowingItemsState();
    void RemoveEndlessControll();
}

public interface IEndlessScrollComp<T>
{
    void RefleshCompMessage(T message);

    void RefleshMessageSelf();

    void HideCompSelf(); 
}
