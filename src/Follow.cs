/*
 * Moves this object towards a target with an offset and smoothing. FollowConfig holds the
 * settings; when _deltaTime is above zero, every Update starts a coroutine that computes the step
 * now but applies it after that delay, giving a lagging follow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FollowConfig{
	public Vector3 _offset;

	public float _smoothSpeed = 0.125f;
	public bool _fixedX;
	public bool _fixedY;
	public bool _fixedZ;
	public float _deltaTime;

	private FollowConfig(){
	}

	private FollowConfig(FollowConfig config){
		this._smoothSpeed = config._smoothSpeed;
		this._offset = config._offset;

		this._fixedX = config._fixedX;
		this._fixedY = config._fixedY;
		this._fixedZ = config._fixedZ;
	}
}

public class Follow : MonoBehaviour {

	public Transform _target;
	public FollowConfig config;

	#region Hidden utils
	float _desiredX;
	float _desiredY;
	float _desiredZ;
	Vector3 _desiredPosition;
	#endregion

	public void SetDesiredPosition(Vector3 _v3){
		_desiredPosition = _v3;
	}

	void Start () {
	}

	void Update () {
		if(config._deltaTime>0){
			StartCoroutine(FollowTargetLate());
		}else{
			FollowTarget();
		}
	}


	void FollowTarget(){
		// A fixed axis takes 0 rather than the target's coordinate, so once the offset is added it
		// sits at the offset's value on that axis.
		if(config._fixedX)
		{
			_desiredX = 0 ;
		}
		else
		{
			_desiredX = _target.position.x;
		}

		if(config._fixedY)
		{
			_desiredY = 0 ;
		}
		else
		{
			_desiredY = _target.position.y;
		}
		if(config._fixedZ)
		{
			_desiredZ = 0 ;
		}
		else
		{
			_desiredZ = _target.position.z;
		}


		_desiredPosition = new Vector3(_desiredX,_desiredY,_desiredZ);

		_desiredPosition += config._offset;

		// Moves a fraction of the remaining distance each frame: the default 0.125 with timeScale
		// 1 gives 0.125 * 1.5 = 0.1875, and timeScale 0 stops movement.
		Vector3 smoothPosition = Vector3.Lerp(transform.position,_desiredPosition,config._smoothSpeed* 1.5f *Time.timeScale);

		transform.position = smoothPosition;

	}

	IEnumerator FollowTargetLate(){
		if(config._fixedX)
		{
			_desiredX = 0 ;
		}
		else
		{
			_desiredX = _target.position.x;
		}

		if(config._fixedY)
		{
			_desiredY = 0 ;
		}
		else
		{
			_desiredY = _target.position.y;
		}
		if(config._fixedZ)
		{
			_desiredZ = 0 ;
		}
		else
		{
			_desiredZ = _target.position.z;
		}


		_desiredPosition = new Vector3(_desiredX,_desiredY,_desiredZ);

		_desiredPosition += config._offset;
		Vector3 smoothPosition_ = Vector3.Lerp(this.transform.position,_desiredPosition,config._smoothSpeed* 1.5f *Time.timeScale);
		// The step was computed from the position before the wait, so the object lands where it
		// would have gone then.
		yield return new WaitForSeconds(config._deltaTime);

		if(config._deltaTime>0){
			this.transform.position = smoothPosition_;
		}
	}
	

}
