/*
 * On Awake, negates the Euler angles of every child holding a legacy ParticleRenderer, mirroring
 * their rotation.
 */
using UnityEngine;
 
public class HF_ParticlesFlip : MonoBehaviour
{
	void Awake ()
	{
		foreach (var particle in gameObject.GetComponentsInChildren<ParticleRenderer>()) 
		{
			particle.transform.eulerAngles = -particle.transform.eulerAngles;
		}
	}
}
