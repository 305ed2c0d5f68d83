/*
 * Stores four side paddings measured in portrait and returns the one that applies to a side in
 * another orientation by rotating the lookup index.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VMobileScreenInfo
    {
        private DeviceType _deviceType;
        private Vector2 _portraitScreenSize;
        private int[] _sidePaddings = new int[4]; //  top, right, down, left
           
        public VMobileScreenInfo(DeviceType dType, Vector2 portraitScreenSize, 
            int top = 0, int right = 0, int down = 0, int left = 0)
        {
            _deviceType = dType;
            _portraitScreenSize = portraitScreenSize;
            
            _sidePaddings[0] = top;
            _sidePaddings[1] = right;
            _sidePaddings[2] = down;
            _sidePaddings[3] = left;
        }
        
        public int GetPadding(ScreenOrientation orientation, Side side)
        {
            //  坐标偏移方向
            var start = 0;
            
            // Orientations not listed, such as AutoRotation, keep start 0 like portrait.
            switch (orientation)
            {
                //  竖屏
                case ScreenOrientation.Portrait:
                    break;
                //  横屏(左转)
                case ScreenOrientation.LandscapeLeft:
                    start = 1;
                    break;
                //  横屏(右转)
                case ScreenOrientation.LandscapeRight:
                    start = 3;
                    break;
                //  竖屏(倒转)
                case ScreenOrientation.PortraitUpsideDown:
                    start = 2;
                    break;
            }

            // The index is (side's integer value + start) mod 4. For example, LandscapeLeft gives
            // start 1, so side value 0 reads index 1 (right) and value 3 wraps to index 0 (top).
            return _sidePaddings[((int)side + start) % 4];
        }
    }
}
