/*
 * Empty MonoBehaviour, so adding it to an object adds no behaviour.
 */
using UnityEngine;

public class RGAmazoneStore : MonoBehaviour {

}
