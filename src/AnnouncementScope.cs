/*
 * Sets how far an announcement reaches, from every object down to the sender alone.
 */
using UnityEngine;

public enum AnnouncementScope {
	Global, // Any object can hear the message
	LocalAndChildren, // Any object in the same family
	LocalOnly // Just this object
}
