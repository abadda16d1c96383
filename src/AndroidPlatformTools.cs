using UnityEngine;

public class AndroidPlatformTools : PlatformTools
{
}
