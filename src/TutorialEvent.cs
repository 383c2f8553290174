/// <summary>
/// A tutorial event while it runs; its flag tells which input it blocks.
/// </summary>
public class TutorialEvent
{
    public enum InputBlock
    {
        None,
        All,
        ExceptSuperMan
    }

    public InputBlock mInputBlockFlag = InputBlock.None;
}
