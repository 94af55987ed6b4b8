/*
 * Reports whether the mouse button is down on the position slider.
 */
namespace SamplePlayer.Messages.AudioMessages
{
    public class PositionSliderMouseButtonChangedMessage
    {
        public PositionSliderMouseButtonChangedMessage(bool isDown)
        {
            IsDown = isDown;
        }
        public bool IsDown { get; private set; }
    }
}
