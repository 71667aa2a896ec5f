/*
 * Tank-style control in which the vertical axis drives forward or backward speed and the
 * horizontal axis turns the character. Each frame runs the same input, animation, movement and
 * rotation sequence as the eight-way controller, with the same ground and gravity handling.
 * ProcessInput fills in a speed fraction and a turn rate, and both are zeroed while the
 * AnimationLock is locked.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AnimationLock))]
public class SimpleThirdPersonController : MonoBehaviour {
    public enum DirectionStyle {
        Local, Global
    }

    public CharacterController charController;
    public Animator anim;

    public float gravity = 9.8f;
    public float maxFallSpeed = 20;
    
    public float runSpeed = 3;
    public float walkSpeed = 1;
    public float turnSpeed = 1;
    public string idleState = "Idle";
    public string runState = "Run";
    public string walkState = "Walk";
    
    private Vector3 velocity = Vector3.zero;

    float targetRunFraction;
    float targetTurnRate;
    Animation legacyAnimation;
    AnimationLock animLock;
    int targetActionNum;
    
    void Start() {
        if (!anim) anim = GetComponent<Animator>();
        if (!legacyAnimation) legacyAnimation = GetComponent<Animation>();
        if (!charController) charController = GetComponent<CharacterController>();
        animLock = GetComponent<AnimationLock>();
    }

    void Update () {
        ProcessInput();
        UpdateAnimation();
        UpdateCharController();
        UpdateRotation();
    }
    
    void ProcessInput () {
        Vector2 input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        targetRunFraction = input.y;
        // Near zero forward input, sideways input adds 0.4 of its size. Pushing only right, as
        // (1,0), gives 0.4, which reaches the run state, or 0.13 with shift, which is a walk.
        if (targetRunFraction < 0.2f && targetRunFraction > -0.2f) targetRunFraction += Mathf.Abs(input.x)*0.4f;
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
            targetRunFraction *= walkSpeed/runSpeed;
        }
        
        // Turning scales with the speed fraction, capped at half. With input (1,1) and a turnSpeed
        // of 1 the rate is 0.5 degrees per second. When backing up, the negative fraction reverses
        // the turn direction.
        targetTurnRate = input.x*turnSpeed*Mathf.Clamp(targetRunFraction, -0.5f, 0.5f);
        
        // disable input movement when locked
        if (animLock && animLock.IsLocked()) {
            targetRunFraction = 0;
            targetTurnRate = 0;
        }
    }

    void UpdateAnimation () {
        if (!animLock || animLock.IsLocked()) return;
        string desiredState;
        // Bounds are checked on both signs, so backward movement picks walk or run by its size.
        if (targetRunFraction < 0.05f && targetRunFraction > -0.05f) {
            desiredState = idleState;
        } else if (targetRunFraction < 0.4f && targetRunFraction > -0.4f) {
            desiredState = walkState;
        } else {
            desiredState = runState;
        }
        PlayAnimation(desiredState);
    }

    void PlayAnimation (string name) {
        if (anim != null) {
            anim.CrossFade(name, 0.3f);
        } else if (legacyAnimation != null) {
            if (name == walkState || name == runState) {
                // On the legacy Animation path, walk and run play in reverse at 0.7 speed while
                // moving backward. Every other state is reset to normal speed.
                if (targetRunFraction < 0) {
                    legacyAnimation[name].speed = -0.7f;
                } else {
                    legacyAnimation[name].speed = 1;
                }
            } else {
                legacyAnimation[name].speed = 1;
            }
            legacyAnimation.CrossFade(name, 0.3f);
        }
    }

    void UpdateCharController () {
        if (!charController) return;
        // reset velocity if on the ground, to discard small constant force used for checking
        if (charController.isGrounded) {
            velocity = Vector3.zero;
            velocity = transform.TransformDirection(Vector3.forward) * targetRunFraction * runSpeed;
        }
        // apply extra downwards gravity, otherwise character can rise above the ground when going downhill
        velocity.y -= gravity*Time.deltaTime;
        velocity.y = Mathf.Max(velocity.y, -maxFallSpeed);
        
        charController.Move(velocity * Time.deltaTime);
    }
    
    void UpdateRotation () {
        // The turn is applied in degrees about the local up axis, scaled by frame time.
        transform.Rotate(0, targetTurnRate*Time.deltaTime, 0);
    }
}
