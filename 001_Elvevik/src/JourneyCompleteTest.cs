using UnityEngine;

/// <summary>
/// A class to test whether a journey has been completed.
/// </summary>
[AddComponentMenu("User Journey/Complete Test")]
public class JourneyCompleteTest : JourneyTest
{

}
