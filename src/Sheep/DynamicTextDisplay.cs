/*
 * Fills the Text on this object from a format string and one to three data values each time it is
 * enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sheep
{
    public class DynamicTextDisplay : MonoBehaviour
    {

		[SerializeField]
		List<DynamicTextData> _dynamicTextDatas;
		[SerializeField]
		string _format = "some text {0}";

		Text _tmp;

		#region Unity callbacks
		void Awake()
		{
			_tmp = gameObject.GetComponent<Text>();
		}

		void OnEnable()
		{
			// With no data or more than three entries only a warning is logged and the text keeps
			// what it showed before.
			if (_dynamicTextDatas.Count <= 0)
			{
				Debug.LogWarning("DynamicTextData is missing on " + gameObject.name + " DynamicTextDisplay. Please add at least one.");
				return;
			}
			else if (_dynamicTextDatas.Count == 1)
			{
				// The format may use placeholders only up to the entry count, such as "{0} of {1}"
				// with two entries; a higher index makes string.Format throw.
				_tmp.text = string.Format(_format, _dynamicTextDatas[0].GetValue());
				return;
			}
			else if (_dynamicTextDatas.Count == 2)
			{
				_tmp.text = string.Format(_format, _dynamicTextDatas[0].GetValue(), _dynamicTextDatas[1].GetValue());
				return;
			}
			else if (_dynamicTextDatas.Count == 3)
			{
				_tmp.text = string.Format(_format, _dynamicTextDatas[0].GetValue(), _dynamicTextDatas[1].GetValue(), _dynamicTextDatas[2].GetValue());
				return;
			}
			else
			{
				Debug.LogWarning("There are more than 3 DynamicTextData on " + gameObject.name + " DynamicTextDisplay.");
				return;
			}
		} 
		#endregion
	}
}
