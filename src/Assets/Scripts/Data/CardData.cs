/*
 * Asset type, created from the editor's Create menu, that holds one card's title, description,
 * image and category, plus an attention, money and brainrot effect for each of three actions.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Card", menuName = "Algorithmic Apocalypse/Card")]
public class CardData : ScriptableObject
{
    public string title;
    [TextArea] public string description;
    public Sprite image;
    public ContentType category;

    [Header("PROMOTE effects")]
    public int promoteAttention;
    public int promoteMoney;
    public int promoteBrainrot;

    [Header("MONETIZE effects")]
    public int monetizeAttention;
    public int monetizeMoney;
    public int monetizeBrainrot;

    [Header("SUPPRESS effects")]
    public int suppressAttention;
    public int suppressMoney;
    public int suppressBrainrot;
}
