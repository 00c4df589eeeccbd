using UnityEngine;

/// <summary>
/// A binary blob kept as an asset, such as the signed data CrackTest checks.
/// </summary>
public class DataAsset : ScriptableObject
{
    public byte[] bytes;
}
