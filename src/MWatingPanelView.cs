/*
 * Derives from VUIView without adding any fields or members of its own.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MWatingPanelView : VUIView
{
}
