/*
 * Event type whose listeners receive an Achievement when it is invoked.
 */
using UnityEngine;
using UnityEngine.Events;

public class AchievementEvent : UnityEvent<Achievement> {

}
