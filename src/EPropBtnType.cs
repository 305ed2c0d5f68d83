/// <summary>
/// The game panel's prop button slots, in the order of their prop button sheet rows 10001 to
/// 10006; the idle props come before Shooting.
/// </summary>
public enum EPropBtnType
{
    ShootAphla = 0,
    PreciseAiming = 1,
    UpperBall = 2,
    Laser = 3,
    AddBall = 4,
    Shooting = 5,
}
