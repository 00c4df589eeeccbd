using UnityEngine;

/// <summary>
/// Concrete type with BELVEVEX_VFXItem for serialisation.
/// </summary>
public class BELVEVEX_VFXSequence : BELVEVEX_SequenceBase<BELVEVEX_VFXItem> {}
