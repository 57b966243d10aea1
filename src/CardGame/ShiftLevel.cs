using UnityEngine;

/// <summary>
/// Serializable so shift settings can be edited in the Inspector as fields of another component.
/// </summary>
[System.Serializable]
public class ShiftLevel
{
    public string levelName = "Смена 1: Рабочий день";
    /// <summary>
    /// Number of cards in one shift.
    /// </summary>
    public int cardsPerShift = 20;
    
    // Баланс шизофрении на уровне
    public int upkeepAttention = 3;
    public int upkeepMoney = 3;
    
    // Правила наказаний Шефа
    public int maxMistakesBeforeAggro = 1; // Сколько 0-балльных карт можно "продуть" до того, как Шеф спалит all-in
    public float bossChaseSpeed = 2.5f;    // Скорость преследования босса по офису
    public float elevatorWaitTime = 5.0f;  // Секунды, которые нужно простоять у лифта, чтобы получить экспа-очки
}
