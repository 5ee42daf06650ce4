/// <summary>
/// Passed is 0, so a default ZoneMapState reads as Passed.
/// </summary>
public enum ZoneMapState
{
    Passed, //Пройдено
    Current, //Текущая зона
    Unopened //Неоткрытая зона
}
