using System;

/// <summary>
/// Marks the fields of a store product that the game's Swrve analytics set-up may tune.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SwrveAttribute : Attribute
{
}
