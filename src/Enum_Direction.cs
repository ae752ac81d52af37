/*
 * Direction a state moves: none, back to previous, or forward.
 */
namespace YouData
{
  /// <summary>
  /// 状态流转方向
  /// </summary>
  public enum Enum_Direction
  {
    none,
    prev,
    next
  }
}
