/*
 * Fills an animated info box with a tank's localised class title and description, plus its name
 * and description.
 */
using UnityEngine;

public class TankInfoBox : AnimatedInfo
{
	[SerializeField]
	public GameObject BoxRoot;
	[SerializeField]
	public UILabel Title1;
	[SerializeField]
	public UILabel Desc1;
	[SerializeField]
	public UILabel Title2;
	[SerializeField]
	public UILabel Desc2;

	public Tank SelectedTank
	{
		set
		{
			Tank tank = value;
			if (tank != null)
			{
				// The class name is lowercased to build keys of the form "id_class_<class>" and
				// "id_class_<class>_desc".
				string str = tank.Class.ToString().ToLower();
				string id = "id_class_" + str;

				Title1.text = Localiser.Instance.GetString(id);
				Desc1.text = Localiser.Instance.GetString (id + "_desc");

				Title2.text = tank.MetaData.TankName;
				Desc2.text = Localiser.Instance.GetString("id_tank_" + tank.MetaData.TankCodeName.ToLower() + "_desc");
			}
		}
	}
}
