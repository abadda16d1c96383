/*
 * An iOS subclass of PlatformTools that adds no members.
 */
using UnityEngine;

public class iOSPlatformTools : PlatformTools {
}
