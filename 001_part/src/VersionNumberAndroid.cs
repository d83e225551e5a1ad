/*
 * Edit-mode component holding a tk2d text mesh reference and a version string.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VersionNumberAndroid : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh VersionNumberVisual;

	private string versionNumber;

	private void Update()
	{
	}
}
