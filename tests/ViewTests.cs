using System.Globalization;
using UnityEngine;
using Xunit;
using static Play;

// The view: binoculars, zoom, free look, following the enemy, bearing to view, target, aircraft camera
[Collection("scene")]
public class ViewTests
{
	// Binoculars: the camera on the mount over the ship, along x, 15° wide, halved by each zoom step; CancelZoom: orbit
	[Fact]
	public void BinocularsZoomAndCancel() {
		Host host = EndTests.Battle(10);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Transform camera = ui.MainCamera.transform, ship = GameDataManager.playervesselsonlevel[0].transform;
		// x 90 turns the binoculars along the x axis.
		Do(host, "UIFunctions.binoculars = 1", "UIFunctions.ZoomViewButton", "ManualCameraZoom.x = 90");
		Assert.True(ui.binocularMask.activeSelf && ui.zoomToggle.gameObject.activeSelf && !GameDataManager.followIJN);
		// The binocular camera sits over the ship at height 1000.2, to three decimals.
		Assert.Equal(0f, Vector3.Distance(new Vector3(ship.position.x, 1000.2f, ship.position.z), camera.position), 3);
		Assert.Equal(new Vector2(90f, 15f), new Vector2(camera.eulerAngles.y, ui.MainCamera.camera.fieldOfView));
		Do(host, "UIFunctions.zoomToggle = 3", "UIFunctions.ZoomView");
		// Each zoom step halves the 15° view: three steps give 15 / 8 = 1.875.
		Assert.Equal(1.875f, ui.MainCamera.camera.fieldOfView);

		Do(host, "UIFunctions.CancelZoom");
		// Leaving the binoculars puts the field of view back to 30.
		Assert.Equal(30f, ui.MainCamera.camera.fieldOfView);
		Assert.False(ui.binocularMask.activeSelf || ui.zoomToggle.gameObject.activeSelf || !GameDataManager.followIJN || ManualCameraZoom.underwater);
		// The orbit is the ship plus distance behind, pitched by y and turned to the 90 set while
		// in binoculars.
		Vector3 orbit = ship.position + Quaternion.Euler(ManualCameraZoom.y, 90f, 0f) * new Vector3(0f, 0f, -ManualCameraZoom.distance);
		Assert.Equal(0f, Vector3.Distance(orbit, camera.position), 3);
		Assert.True(orbit.y > ship.position.y + 1f);	// from above
	}

	// The guns set to the binoculars' bearing find Z24; LookAtTarget turns the binoculars, or the camera, to her
	[Fact]
	public void BearingToViewThenLookAtTarget() {
		Host host = EndTests.Battle(10);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Transform ship = GameDataManager.playervesselsonlevel[0].transform, z24 = GameDataManager.enemyvesselsonlevel[1].transform;
		Vector3 d = z24.position - ship.position;
		// Atan2(x, z) is the bearing clockwise from z, folded into 0–360.
		float bearing = ((float)System.Math.Atan2(d.x, d.z) * Mathf.Rad2Deg + 360f) % 360f;
		Do(host, "GameDataManager.CurrentAction = 0", "UIFunctions.SwitchToGuns", "UIFunctions.binoculars = 1", "UIFunctions.ZoomViewButton",
			"ManualCameraZoom.x = " + bearing.ToString(CultureInfo.InvariantCulture), "UIFunctions.SetBearingToView", "UIFunctions.SetWeaponsToTarget");
		// The display shows the bearing relative to the ship's heading, to one decimal, followed
		// by '$'.
		Assert.Equal(string.Format("{0:0.0}$", bearing - ship.eulerAngles.y), ui.HeadingDisplay[1].Text);
		Assert.StartsWith("DD Z24\n", ui.targetInfo.Text);

		// x is set to 0 first, so LookAtTarget has to bring it back to the bearing.
		Do(host, "ManualCameraZoom.x = 0", "UIFunctions.LookAtTarget");
		Assert.Equal(bearing, ManualCameraZoom.x, 2);
		// Out of binoculars, LookAtTarget moves the orbit target instead, at the target's own
		// camera distance.
		Do(host, "UIFunctions.CancelZoom", "UIFunctions.LookAtTarget");
		Assert.Equal(z24, ManualCameraZoom.target);
		Assert.Equal(z24.GetComponent<Vessel>().shipData.cameraDistance, ManualCameraZoom.minDistance);
	}

	// ResetMainCamera back from the shipyard's view; Freelook; FollowIJN's states; the camera follows a land-based strike
	// until FollowIJN is off; the lesson ends on the training screen
	[Fact]
	public void FreelookFollowAndAircraftCamera() {
		Host host = Play.Start();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		MissionManager mm = host.scene.Get<MissionManager>();
		// The ship panel render is opened and left, so the check is that the camera comes back:
		// full screen, depth 0, view 30.
		Do(host, "UIFunctions.ShipPanelRender", "UIFunctions.BackToMainRender");
		Camera view = ui.MainCamera.camera;
		Assert.True(view.depth == 0f && view.fieldOfView == 30f && view.rect.Equals(new Rect(0f, 0f, 1f, 1f)));
		Do(host, "MissionManager.InitialiseTraining", "MissionManager.TrainingDelegate 5", "MissionManager.LoadTraining", "UIFunctions.Freelook");
		Assert.Equal(ui.pacificmap.transform, ManualCameraZoom.target);
		Assert.False(host.scene.Get<DynamicCampaign>().fleetManager.activeSelf || ManualCameraZoom.underwater);
		// followIJNButton 2 turns following and auto rotate off, 0 turns both on, and 1 puts the
		// camera back on the player's ship.
		Do(host, "UIFunctions.followIJNButton = 2", "UIFunctions.FollowIJN");
		Assert.False(GameDataManager.followIJN || GameDataManager.followIJNAutoRotate);
		Do(host, "UIFunctions.followIJNButton = 0", "UIFunctions.FollowIJN");
		Assert.True(GameDataManager.followIJN && GameDataManager.followIJNAutoRotate);

		float zoom = ManualCameraZoom.distance;
		Do(host, "GameDataManager.CurrentAction = 14", "UIFunctions.DoAction");
		Transform plane = GameDataManager.currentProjectile.transform;
		float far = plane.GetComponent<Aircraft>().startcameradist;
		Assert.True(ManualCameraZoom.followingAircraft && ManualCameraZoom.target == plane);
		// The orbit turns to the launch heading plus 180, folded into 0–360: 270 gives 90. Pitch
		// is 20 and distance is the aircraft's start distance.
		Assert.Equal(new Vector3((ui.bearinglabels[2].transform.eulerAngles.y + 180f) % 360f, 20f, far),	// its heading at launch
			new Vector3(ManualCameraZoom.x, ManualCameraZoom.y, ManualCameraZoom.distance));
		Assert.Equal(far, Vector3.Distance(plane.position, ui.MainCamera.transform.position), 3);
		Do(host, "UIFunctions.followIJNButton = 1", "UIFunctions.FollowIJN");
		Assert.Equal(GameDataManager.playervesselsonlevel[0].transform, ManualCameraZoom.target);
		// Following the ship again brings back the zoom held before the strike.
		Assert.Equal(zoom, ManualCameraZoom.distance);

		GameObject pages = mm.tutorialPages;
		Do(host, "UIFunctions.QuitLevel", "UIFunctions.QuitLevelYes", "UIFunctions.CleanupLevel");
		// Unity's == reports the destroyed tutorial pages as null.
		Assert.True(mm.trainingGUI.activeSelf && !mm.missionGUI.activeSelf && pages == null);
	}

	// The HUD's map button shows the tactical map, a contact on each vessel, and a ship picked there opens no panel;
	// pressed again, it hides the map
	[Fact]
	public void TacticalMapShownAndHiddenByItsButton() {
		Host host = EndTests.Battle(10);
		TacticalMap map = host.scene.Get<TacticalMap>();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Transform hud = ui.HUDholder.transform;
		// The map's button is the HUD's own, so UpdateHUD showing one shows the other.
		Assert.Same(ui.tacmapHUDbutton, map.tacMapButton.gameObject);	// the button that UpdateHUD shows
		// A ship picked while the map is up opens no panel, so the HUD stays at z 0.
		Do(host, "TacticalMap.TacMapDelegate", "Edinburgh.CameraShipSelection");
		Assert.True(TacticalMap.tacMapEnabled && map.tacMapHudDisplay.activeSelf && map.highlight.activeSelf);
		Assert.All(map.mapContact, c => Assert.True(c.activeSelf));
		Assert.Equal(0f, hud.localPosition.z);	// the HUD stays in
		Do(host, "TacticalMap.TacMapDelegate", "Edinburgh.CameraShipSelection");
		Assert.False(TacticalMap.tacMapEnabled || map.tacMapHudDisplay.activeSelf || map.highlight.activeSelf);
		// With the map off, the same pick moves the HUD out to -500.
		Assert.Equal(-500f, hud.localPosition.z);	// out for the ship's panel
	}
}
