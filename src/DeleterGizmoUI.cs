/*
 * Declares a MonoBehaviour with empty Start and Update.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 删除齿轮的 Gizmo 对应的 UI。
/// </summary>
public class DeleterGizmoUI : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
