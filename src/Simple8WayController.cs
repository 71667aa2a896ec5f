/*
 * Moves a CharacterController character in eight compass headings from the horizontal and vertical
 * input axes, with idle, walk and run animations. Update runs input, animation, movement and
 * rotation in that order, and the later steps read the heading and speed fraction that
 * ProcessInput sets. Global style maps the stick to fixed world headings. Local style turns 45
 * degrees per left or right key press and uses the vertical axis for forward or backward. While
 * the AnimationLock is locked, movement is zeroed and the animation state is left alone.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AnimationLock))]
public class Simple8WayController : MonoBehaviour {
    public enum DirectionStyle {
        Local, Global
    }

    public CharacterController charController;
    public Animator anim;
    
    public DirectionStyle inputDirections = DirectionStyle.Global;
    public float gravity = 9.8f;
    public float maxFallSpeed = 20;
    
    public float runSpeed = 3;
    public float walkSpeed = 1;
    public string idleState = "Idle";
    public string runState = "Run";
    public string walkState = "Walk";
    
    private Vector3 velocity = Vector3.zero;
    
    float targetDir;
    float currentDir;
    float currentDirSV;
    
    float targetRunFraction;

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
        // The speed fraction is the stick magnitude clamped to 0..1, so a diagonal (1,1) with
        // magnitude 1.41 becomes 1. Holding shift scales it by walkSpeed/runSpeed, so with the
        // defaults 1 becomes 0.33, which picks the walk state.
        targetRunFraction = Mathf.Clamp01(input.magnitude);
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
            targetRunFraction *= walkSpeed/runSpeed;
        }

        if (inputDirections == DirectionStyle.Global) {
            // Below 0.1 the heading is left unchanged, so releasing the stick keeps the last
            // facing direction.
            if (targetRunFraction >= 0.1f) {
                if (input.x > 0) {
                    if (input.y > 0) {
                        targetDir = 45;
                    } else if (input.y == 0) {
                        targetDir = 90;
                    } else {
                        targetDir = 135;
                    }
                } else if (input.x == 0) {
                    if (input.y > 0) {
                        targetDir = 0;
                    } else {
                        targetDir = 180;
                    }
                } else {
                    if (input.y > 0) {
                        targetDir = 315;
                    } else if (input.y == 0) {
                        targetDir = 270;
                    } else {
                        targetDir = 225;
                    }
                }
            }
        } else {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) {
                targetDir -= 45;
            } else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) {
                targetDir += 45;
            }
            // A negative fraction makes UpdateCharController move backward along the facing
            // direction.
            if (input.y < 0) targetRunFraction = -targetRunFraction;
        }

        // disable input movement when locked
        if (animLock && animLock.IsLocked()) {
            targetRunFraction = 0;
        }
    }

    void UpdateAnimation () {
        if (!animLock || animLock.IsLocked()) return;
        string desiredState;
        // local directions give a negative fraction when moving backward
        if (Mathf.Abs(targetRunFraction) < 0.1f) {
            desiredState = idleState;
        } else if (Mathf.Abs(targetRunFraction) < 0.4f) {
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
            legacyAnimation.CrossFade(name, 0.3f);
        }
    }

    void UpdateCharController () {
        if (!charController) return;
        // reset velocity if on the ground, to discard small constant force used for checking
        if (charController.isGrounded) {
            // Horizontal velocity is rebuilt only on the ground. In the air the last grounded
            // velocity carries on while gravity accumulates.
            velocity = Vector3.zero;
            velocity = transform.TransformDirection(Vector3.forward) * targetRunFraction * runSpeed;
        }
        // apply extra downwards gravity, otherwise character can rise above the ground when going downhill
        velocity.y -= gravity*Time.deltaTime;
        // With the default gravity of 9.8 and maxFallSpeed of 20, the fall speed stops growing
        // after about 2 seconds in the air.
        velocity.y = Mathf.Max(velocity.y, -maxFallSpeed);
        
        charController.Move(velocity * Time.deltaTime);
    }
    
    void UpdateRotation () {
        // Eases the heading toward the target over about 0.15 seconds. SmoothDampAngle takes the
        // short way round, so going from 315 to 0 turns 45 degrees rather than 315.
        currentDir = Mathf.SmoothDampAngle(currentDir, targetDir, ref currentDirSV, 0.15f);
        transform.rotation = Quaternion.Euler(0, currentDir, 0);
    }
}
