using System;
using pellaNo.Objects;
using pellaNo.Manager;

using UnityEngine;

using gtMessage;

namespace pellaNo.Rendering
{
/// <summary>
/// Reward Objects are the things that get shown in the UI when the player earns rewards. These can either be
/// coins, project stars, or ... whatever else
/// 
/// @see RewardObject
/// </summary>
[RequireComponent(typeof(RenderableSprite))]
public class RewardObject : MonoBehaviour
{
    [Serializable]
    public class RewardSizeGraphic
    {
        public string   spriteName          = string.Empty;
        public int      minAmountThreshold  = 0;
    }
    /// <summary>
    /// Initialize uses the entry with the highest minAmountThreshold that is not above the reward
    /// value. If no entry matches, the object is never set up.
    /// </summary>
    public RewardSizeGraphic[]  graphicSizes            = null;      /// Different sprites to use for rewards of different size. i.e. a bigger reward looks bigger.

    public AudioClip            triggerSound            = null;      /// Played when this object is "popped"

    public FlashScene           triggerAnimationPrefab  = null;      /// object to instantiate when we are "popped"

    public Vector2              maxLaunchSpeed          = new Vector2(60.0f, 125.0f);

    public float                gravity                 = 10.0f;

    public float                lifeTime                = 16.0f;

    /// <summary>
    /// This is static, so it is shared by all reward objects. Project types not listed in the
    /// switch reuse the last sprite chosen.
    /// </summary>
    static string                   lastSpriteType          = "item_icon_star_normal";
    GameObject                      triggerAnimationInstance= null;
    Vector2                         currentPosition         = Vector2.zero;
    Vector2                         velocity                = Vector2.zero;

    RenderableSprite                rewardSprite            = null;
    int                             rewardValue             = 0;
    string                          rewardType              = string.Empty;
    float                           rewardLifeTime          = 0.0f;

    bool                            isFlying                = false;
    bool                            isTriggered             = false;
    bool                            isDead                  = false;

    public int Value { get { return (rewardValue); } }
    public string RewardType { get { return (rewardType); } }
    public bool IsTriggered { get { return (isTriggered); } }
    public bool IsDead { get { return (isDead); } }


    /// <summary>
    /// Update this instance. Moves us around the screen randomly til our "fly" animation is finished, then just keep popping up and down, and if it hasn't been a clicked after a certain time, auto trigger.
    /// </summary>
    public void Update()
    {
        if(gtGameManager.currentLocation == null || gtGameManager.currentLocation.mainScene == null)
        {
            gtLogger.LogWarning("rendering", "Game manager's current location is null!");
            return;
        }

        // Once triggered, the object waits for the trigger animation and then destroys itself.
        // This branch expects triggerAnimationInstance to exist, because when there is no prefab
        // Trigger destroys the object straight away.
        if (isTriggered)
        {
            // have we finished out trigger animation?
            AnimatorStateInfo state = triggerAnimationInstance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            if (state.normalizedTime > 0.999f)
            {
                // wait for particles to end to destroy gameobject
                Destroy(triggerAnimationInstance);
                Destroy(gameObject);
            }
        }
        else
        {
            rewardLifeTime += Time.deltaTime;

            // just "fly" around the screen
            float height = gtGameManager.currentLocation.mainScene.GetBounds().size.y;
            float width = gtGameManager.currentLocation.mainScene.GetBounds().size.x;
            if(isFlying)
            {
                // move our position based on our velocity
                currentPosition += velocity * Time.deltaTime;

                // scale down our y
                if(velocity.y > 0 && velocity.y < gravity)
                {
                    velocity.y = 0.0f;
                }
                else
                {
                    velocity.y -= gravity;
                }

                // time to die?
                if(velocity.y == 0 && velocity.x == 0 && currentPosition.y < -height * 0.347f)
                {
                    isFlying = false;
                }
                else
                {
                    // bounce off of sides of interaction area
                    if(currentPosition.x < -width * 0.48f)
                    {
                        currentPosition.x = -width * 0.48f;
                        velocity.x *= -1.0f;
                    }
                    else if(currentPosition.x > width * 0.48f)
                    {
                        currentPosition.x = width * 0.48f;
                        velocity.x *= -1.0f;
                    }

                    // bounce off of bottom of interaction area
                    if(currentPosition.y < -height*0.35f && velocity.y < 0)
                    {
                        currentPosition.y = -height * 0.35f;
                        // Each floor bounce keeps 55% of the vertical speed and 70% of the
                        // horizontal speed. Flight ends once the horizontal speed drops below 10.
                        // For example, 60 becomes 42, then 29.4, 20.6, 14.4, and finally 10.1
                        // before it stops.
                        velocity.y *= -0.55f;

                        // if y velocity becomes almost zero, then move to lowered velocity in the x axis
                        if(Mathf.Abs(velocity.y) < gravity)
                        {
                            velocity.x *= 0.7f;
                            if(Mathf.Abs(velocity.x) < 10.0f)
                            {
                                velocity.x = 0.0f;
                                isFlying = false;
                            }
                        }
                        else    // otherwise, just lower our x speed a little more quickly
                        {
                            velocity.x *= 0.7f;
                            if(Mathf.Abs(velocity.x) < 10.0f)
                            {
                                velocity.x = 0.0f;
                                isFlying = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // bob up and own on its own
                velocity.y += 0.5f;
                currentPosition.y = Mathf.Sin(velocity.y*0.1f) * 5.0f + -height * 0.35f;
            }

            // answer to your life?
            if(rewardLifeTime >= lifeTime)
            {
                Trigger();
            }

            // update src
            transform.position = currentPosition;
        }
    }

    public void OnDestroy()
    {
        if(gtStaticComponent<gtRewardManager>.Exists())
        {
            gtStaticComponent<gtRewardManager>.Instance.RemoveRewardObject(this);
        }
    }

    /// <summary>
    /// Initialize the RewardObject specifying the type, amount of reward and the location
    /// </summary>
    /// <param name="_amount">_amount.</param>
    /// <param name="_rewardType">_reward type.</param>
    public void Initialize(int _amount, string _rewardType)
    {
        if(gtGameManager.currentLocation == null || gtGameManager.currentLocation.mainScene == null)
        {
            gtLogger.LogWarning("rendering", "Game manager's current location is null!");
            return;
        }

        // pop! :)
        KwAudioManager.GetInstance().PlayAudioByName("exp_pop");

        rewardType = _rewardType;
        rewardValue = _amount;
        currentPosition = transform.position;
        isFlying = true;

        rewardSprite = gameObject.GetComponent<RenderableSprite>();
        rewardSprite.SpriteType = RenderableSprite.SpriteTypes.SINGLE;   
        RewardSizeGraphic sizeGraphic = null;
        // The highest matching threshold wins, whatever order the array is in.
        for(int i = 0; i < graphicSizes.Length; i++)
        {
            if(rewardValue >= graphicSizes[i].minAmountThreshold)
            {
                if(sizeGraphic == null || graphicSizes[i].minAmountThreshold > sizeGraphic.minAmountThreshold)
                {
                    sizeGraphic = graphicSizes[i];
                }
            }
        }

        if(sizeGraphic != null)
        {
            string[] textures = new string[1];
            textures[0] = sizeGraphic.spriteName;

            if (gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject != null)
            {
                if (rewardType == "project")
                {
                    switch (gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject.ProjectDefinition.Type)
                    {
                        default:
                            textures[0] = lastSpriteType;
                            // For other project types, the default case shows the shared last
                            // sprite and hides the mesh renderer.
                            GetComponent<MeshRenderer>().enabled = false;
                            break;
                        case "help":
                        case "quest":
                            textures[0] = "item_icon_star_normal";
                            break;
                        case "party":
                            textures[0] = "item_icon_star_party";
                            break;
                        case "date":
                            textures[0] = "item_icon_star_favorite";
                            break;
                        case "feature":
                            textures[0] = "item_icon_star_events";
                            break;
                    }
					lastSpriteType = textures[0];
                }
            }
            else
            {
                GetComponent<MeshRenderer>().enabled = false;
            }

            rewardSprite.Create(textures, false, 1.0f, null, false);
        }
        else
        {
            gtLogger.LogError("rendering", "No graphic found for reward object");
            return;
        }

        rewardSprite.AddCallback(ETouchEvent_Type.Up, new gtEventHandler.CallbackFunction(OnTouchUp), null);

        // give random velocity, if we are towards the bottom of screen fly up :)
        float height = gtGameManager.currentLocation.mainScene.GetBounds().size.y;
        // Below a third of the height down, the upward launch speed is drawn from between the
        // maximum and twice the maximum, so the object clears the floor.
        if(currentPosition.y < -height * 0.33f)
        {
            velocity.x = UnityEngine.Random.Range(-1*maxLaunchSpeed.x, maxLaunchSpeed.x);
            velocity.y = UnityEngine.Random.Range(maxLaunchSpeed.y*2, maxLaunchSpeed.y);
        }
        else
        {
            velocity.x = UnityEngine.Random.Range(-1*maxLaunchSpeed.x, maxLaunchSpeed.x);
            velocity.y = UnityEngine.Random.Range(maxLaunchSpeed.y/2, maxLaunchSpeed.y);
        }
    }

    /// <summary>
    /// Raises the touch up event. A user has touched this so lets trigger 
    /// </summary>
    /// <param name="pEvent">P event.</param>
    public void OnTouchUp(gtEvent pEvent)
    {
        KwAudioManager.GetInstance().PlayAudioByName(string.Empty);

        Trigger();
    }

    /// <summary>
    /// Trigger this reward object causing it to play its trigger animation and add its reward.
    /// </summary>
    public void Trigger()
    {
        // isTriggered makes Trigger run only once, whether it comes from a tap or from the
        // lifetime running out.
        lock(this)
        {
            // if already triggered, bail
            if(isTriggered)
            {
                return;
            }
            isTriggered = true;
        }

        OnTriggered();

        if (triggerSound)
        {
            AudioManager audioManager = gtStaticComponent<AudioManager>.Instance;
            // Any earlier "Reward" sound is destroyed first, so only one plays at a time.
            audioManager.Destroy("Reward");
            audioManager.Play("Reward", triggerSound, new Vector3(0, 0, 0), false, null, true, 1.0f, 1.0f);
        }

        // kill object after animation finishes
        if(triggerAnimationPrefab)
        {
            triggerAnimationInstance = Instantiate(triggerAnimationPrefab.gameObject, transform.position, Quaternion.identity);
            // Rendering and the sprite are switched off so the object stays alive but hidden while
            // Update waits for the animation.
            GetComponent<Renderer>().enabled = false;
            rewardSprite.enabled = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnTriggered() {}
}
}
