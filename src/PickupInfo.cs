/*
 * Asset describing a pickup: its name, type, inventory icon, in-hand pose and scale, plus an
 * effect for food and cassette data for tapes. The editor shows each extra field only for its
 * matching type and flags a tape that has no cassette data.
 */
#nullable enable

using NaughtyAttributes;
using ScriptableObjects.Effects;
using UnityEngine;

[CreateAssetMenu(fileName = "Pickup", menuName = "Pickups/Pickup")]
public class PickupInfo : ScriptableObject
{
    public string PickupName;
    public PickupType PickupType;
    public Sprite PickupIconInInventory;
    public Vector3 localPosition;
    public Quaternion localRotation;
    public Vector3 localScale;

    [Header("Effect")]
    [SerializeField, ShowIf(nameof(PickupType), PickupType.Food)]
    private EffectScriptableObject? effectToApply;
    
    [Header("Tape")]
    [SerializeField, ShowIf(nameof(PickupType), PickupType.Tape),
     ValidateInput(nameof(ValidateCassette), "Cassette Info must be assigned when Pickup Type is Tape!")]
    private CassetteInfo? cassetteInfo;

    public EffectScriptableObject? EffectToApply => effectToApply;

    /// <summary>
    /// Throws when no cassette is assigned, for example when read from a non-tape pickup.
    /// </summary>
    public CassetteInfo CassetteInfo => cassetteInfo ?? throw new System.NotImplementedException(
        $"Not allowed to get info. Type {PickupType}");

    /// <summary>
    /// Every non-tape type passes; a tape passes only when a cassette is set.
    /// </summary>
    private bool ValidateCassette(CassetteInfo? value) => PickupType != PickupType.Tape || value != null;
}
