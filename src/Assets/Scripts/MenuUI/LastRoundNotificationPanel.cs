/*
 * Show and Hide start the base panel's slide animation only when IsVisbile says the state would
 * change, so repeated calls do nothing.
 */
using UnityEngine;


public class LastRoundNotificationPanel : EdgePinedPanel
{
	protected override void Start()
	{
		base.Start();
		setPanelPosition(false);
	}
 

	public void Show()
	{
		if( !IsVisbile)
		{
			startPanelVisibleAnimation(true);
		}			
	}

	public void Hide()
	{
		if( IsVisbile )
		{
			startPanelVisibleAnimation(false);
		}
	}

}
