/*
 * Loading-panel view that exposes a progress slider and a progress text field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia
{
    public class VBaseLoadingPanelView : VUIView
    {
        public Slider progress_bar;
        public Text progress_text;
    }
}
