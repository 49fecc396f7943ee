/*
 * Plays the first stage through the Play and StageScene helpers and checks the camera's follow
 * offset, the scroll layers, the camera's right limit and effect spawning by reading world x
 * positions. Each test first calls Enter, which starts from the title and runs 2.7 s into
 * Stage1SideA, and ends by requiring no logged errors.
 */
using UnityEngine;
using Xunit;

public class CameraAndEffectTests {

	static void Enter() {
		Play.Start("Title");
		GameplayDataManager.sideAData.recentCharacter = "Doctor";
		StageScene.Enter("Stage1SideA", "1", typeof(Stage1SideAEvent), StageScene.Stage1SideA);
		Engine.Run(2.7f);
	}

	static float X(string path) {
		return Play.Obj(path).transform.position.x;
	}

	[Fact]
	public void TheCameraLeadsThePlayerWhereItFacesInsideItsLimitsAndScrollsTheLayers() {
		Enter();
		Assert.Equal(0.08f, X("Main Camera"), 3);
		StageScene.Key(KeyCode.D, 1);
		Assert.Equal(X("Player") + 0.08f, X("Main Camera"), 3);
		// The layers follow the camera's travel past its 0.08 start. With the camera at 1.08,
		// layer 1 is expected at 1 * 0.75 + 0.06 = 0.81 and layer 2 at 1 * 0.25 + 0.02 = 0.27.
		Assert.Equal((X("Main Camera") - 0.08f) * 0.75f + 0.06f, X("Stage/SCROLL_LAYER_1"), 3);
		Assert.Equal((X("Main Camera") - 0.08f) * 0.25f + 0.02f, X("Stage/SCROLL_LAYER_2"), 3);

		Engine.Run(1);
		StageScene.Key(KeyCode.A, 0.1f);
		Engine.Run(1);
		Assert.Equal(X("Player") - 0.08f, X("Main Camera"), 3);

		float limit = X("Main Camera") + 0.5f;
		Play.Obj("Main Camera").GetComponent<CameraController>().rightLimitPosition = limit;
		StageScene.Key(KeyCode.D, 2);
		// The camera may stop up to 0.035 short of the limit while the player runs on well past
		// it.
		Assert.InRange(X("Main Camera"), limit - 0.035f, limit);
		Assert.True(X("Player") > limit + 0.5f);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AnEffectSpawnsByNameUnderTheFXManagerInFrontWithItsSoundAndLargeOnesShakeTheCamera() {
		Enter();
		FXManager fx = Play.Obj("FXManager").GetComponent<FXManager>();
		fx.SpawnParticle(FX_NAME._HIT_RED, new Vector3(1, 2, -3));
		Transform hit = Play.Obj("FXManager/_HIT_RED(Clone)").transform;
		Assert.Equal(new Vector3(1, 2, -200), hit.position);
		Assert.StartsWith("metal_strike ", AudioController.LastPlayed);
		Assert.Null(Play.Obj("Main Camera").GetComponent<iTween>());

		fx.SpawnParticle(FX_NAME._EXPLOSION_LARGE, Vector3.zero);
		Assert.NotNull(Play.Obj("FXManager/_EXPLOSION_LARGE(Clone)"));
		Assert.StartsWith("explosion ", AudioController.LastPlayed);
		Assert.NotNull(Play.Obj("Main Camera").GetComponent<iTween>());
		Engine.Run(0.5f);
		Assert.Null(Play.Obj("Main Camera").GetComponent<iTween>());
		Assert.Equal(0.08f, X("Main Camera"), 3);
		Assert.Empty(Debug.errors);
	}
}
