/*
 * Copies the ability flags set on this object onto the KnightInventory of the object tagged
 * "Player" when it awakes, then destroys its own GameObject.
 */
using UnityEngine;

public class AbilityProgressionController : MonoBehaviour
{
	public bool jump;
    public bool sword;
    public bool slide;
    public bool shield;
    public bool doubleJump;
    public bool wallJump;
    public bool swordEquippable;
    public bool shieldEquippable;
    public bool windDownEnabled;

    void Awake()
    {
        GameObject obj = GameObject.FindWithTag("Player");
        if (obj)
        {
            KnightInventory ki = obj.GetComponent<KnightInventory>();
            ki.JumpAllowed = jump;
            ki.AttackAllowed = sword;
            ki.SlideAllowed = slide;
            ki.ShieldAllowed = shield;
            ki.DoubleJumpAllowed = doubleJump;
            ki.WallJumpAllowed = wallJump;
            ki.SwordEquippable = swordEquippable;
            ki.ShieldEquippable = shieldEquippable;
            ki.WindDownEnabled = windDownEnabled;
        }
        // This runs whether or not a player was found, so the flags are applied only at awake
        // time, and a missing player leaves the inventory unchanged.
        Destroy(this.gameObject);
    }
}
