using UnityEngine;

public class LevelSelectController : MonoBehaviour
{
}
