/// <summary>
/// Four facing directions plus None; UnitAnimator sends their integer values to its animator.
/// </summary>
public enum Direction
{
    Down,
    Up,
    Left,
    Right,
    None
}
