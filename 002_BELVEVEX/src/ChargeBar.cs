/*
 * Base charge bar whose virtual hooks do nothing: Finished reports true at once and
 * GetChargeMultiplier returns 1, so callers see an instantly complete charge with a neutral
 * multiplier.
 */
using UnityEngine;

public class ChargeBar : MonoBehaviour
{
    public ChargeBar()
    {        
    }

    // Use this for initialization
    private void Start()
    {
    
    }

    // Update is called once per frame
    private void Update()
    {
    
    }
    
    public virtual void Initialise(PlayerTank tank)
    {        
    }
    
    public virtual void StartCharge()
    {        
    }
    
    public virtual bool Finished()
    {
        return true;
    }
    
    public virtual void SetInput(bool pressed, bool released, bool down)
    {        
    }
    
    public virtual float GetChargeMultiplier()
    {        
        return 1f;
    } 
}
