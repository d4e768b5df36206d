/*
 * Checks the display layer against fixed numbers: one draw of a small clip tree, with corner
 * positions, multiplied tints, depths, text sizing and hit boxes; the resolution figures at
 * several screen sizes; and the start-up scene's full-screen background, language choice and site
 * lock. The tests drive frames themselves through Player.Frame or the Harness, and they put back
 * the screen size, UI culture and page values they change.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class DisplayTests
{
	/// <summary>
	/// Counts onEnterFrame calls, so the test can tell how often each clip was visited.
	/// </summary>
	class Clip : MovieClip { public int n; public override void onEnterFrame() { n++; } }

	/// <summary>
	/// Compares x and y to three decimal places and ignores z.
	/// </summary>
	static void At(Vector3 v, float x, float y)
	{
		Assert.Equal(x, v.x, 3);
		Assert.Equal(y, v.y, 3);
	}

	[Fact]
	public void RendererDrawsTheTreeOncePerFrameWithMatricesColoursAndDepths()
	{
		Harness.Reset();
		Clip stage = new Clip(), clip = new Clip(), inner = new Clip(), leaf = new Clip(), after = new Clip(), hidden = new Clip(), hiddenKid = new Clip();
		stage.addChild(clip);
		clip.x = 100; clip.y = 50;
		clip.transform.colorTransform.color = new Color(0.5f, 1, 1, 0.5f);
		clip.hasMouseEvent = true; clip.hitArea = new Rect(0, 0, 200, 100);
		Bitmap bmp = new Bitmap(40, 30);
		bmp.x = 10; bmp.y = 20; bmp.scaleX = 2; bmp.scaleY = 3;
		bmp.transform.colorTransform.color = new Color(1, 0.5f, 1, 1);
		ShapeObject shp = new ShapeObject(50, 20);
		shp.y = 40;
		TextField t1 = new TextField(100, 30); t1.size = 24; t1.text = "aaaa bbbb cccc"; t1.scaleY = 2;
		TextField t2 = new TextField(100, 20); t2.size = 20; t2.text = "x\nx\nx\nx"; t2.align = "c"; t2.centerInY = true;
		// t2 gets a mouse event and a hit area, but mouseEnabled is false.
		t2.hasMouseEvent = true; t2.mouseEnabled = false; t2.hitArea = clip.hitArea;
		clip.addChild(bmp); clip.addChild(shp); clip.addChild(t1); clip.addChild(t2); clip.addChild(inner);
		inner.addChild(leaf);
		stage.addChild(after);
		stage.addChild(hidden); hidden.visible = false; hidden.addChild(hiddenKid);

		DisplayObjectRenderer r = new GameObject().AddComponent<DisplayObjectRenderer>();
		r.displayObject = stage;
		Player.Frame();
		r.Draw();

		MeshFilter mf = bmp.go.GetComponent<MeshFilter>();
		Vector3[] v = mf.mesh.vertices;
		// The expected corners are the bitmap's stage box (110,70)-(190,160), the clip and bitmap
		// offsets plus 40x30 scaled by 2 and 3, mapped as x - 480 and 320 - y.
		At(v[0], -370, 250); At(v[1], -370, 160); At(v[2], -290, 160); At(v[3], -290, 250);
		Color c = bmp.go.GetComponent<PackedSprite>().color;
		// The clip's tint times the bitmap's tint, channel by channel: (0.5,1,1,0.5) *
		// (1,0.5,1,1).
		Assert.Equal(new[] { 0.5f, 0.5f, 1, 0.5f }, new[] { c.r, c.g, c.b, c.a });
		// Depth drops by one per drawn leaf in order: bitmap -1, shape -2, then the text fields -3
		// and -4.
		Assert.Equal(-1, bmp.go.transform.position.z);

		MetaCachedGO sg = PrefabManager.getInstance().GetPrefabByShapeObject(shp);
		// After the first draw the shape is still hidden with four zero vertices; only the second
		// draw below places it.
		Assert.False(sg.renderer.enabled);
		Assert.Equal(new Vector3[4], sg.mesh.vertices);
		Assert.Equal(-2, sg.transform.position.z);

		MetaCachedGO g1 = PrefabManager.getInstance().GetPrefabByTextField(t1), g2 = PrefabManager.getInstance().GetPrefabByTextField(t2);
		SpriteText s1 = (SpriteText)g1.packedSprite, s2 = (SpriteText)g2.packedSprite;
		Assert.Equal(15, s1.characterSize);  // 2 lines of 15 fit a height of 30
		Assert.Equal(11, s2.characterSize);  // never fits: stops at 11 (loop floor)
		Assert.Equal(-12, t2.yOffset);       // 20/2 - 44 + 22
		Assert.Equal(SpriteText.Anchor_Pos.Upper_Center, s2.anchor);
		Assert.Equal(SpriteText.Alignment_Type.Center, s2.alignment);
		At(g1.transform.position, -140, 110);
		Assert.Equal((1f, 2f), (g1.transform.localScale.x, g1.transform.localScale.y));
		Assert.Equal(-3, g1.transform.position.z);
		Assert.Equal(-4, g2.transform.position.z);

		// The box centre is the middle of the 200x100 hit area, stage (200,100), mapped the same
		// way: 200 - 480 and 320 - 100.
		BoxCollider box = ColliderListener.GetColliderListener(clip).boxCollider;
		Assert.Equal(200, box.size.x);
		Assert.Equal(100, box.size.y);
		At(box.center, -280, 220);
		// mouseEnabled is false on t2, so its box stays empty.
		Assert.Equal(Vector3.zero, ColliderListener.GetColliderListener(t2).boxCollider.size);

		r.Draw();
		v = sg.mesh.vertices;
		// The shape spans stage (100,90) to (150,110): the clip offset plus y 40, size 50x20.
		At(v[0], -380, 230); At(v[1], -380, 210); At(v[2], -330, 210); At(v[3], -330, 230);
		r.Draw();

		// Three per visible clip after one frame and three Draw calls; the hidden clip and its
		// child get none.
		foreach (Clip k in new[] { stage, clip, inner, leaf, after })
			Assert.Equal(3, k.n);
		Assert.Equal(0, hidden.n + hiddenKid.n);
		Assert.Null(stage.tempNext);
	}

	[Fact]
	public void ResolutionFiguresAt1024And1136And2048Wide()
	{
		Screen.width = 1024; Screen.height = 768;
		Assert.Equal(1 - 128f / 960, ResolutionManager.GetScaleX(960, 640), 4);
		Assert.Equal(-53, ResolutionManager.GetXOffset(960, 640));
		Assert.Equal(0, ResolutionManager.GetYOffset(960, 640));
		Assert.Equal(1024f / 960, ResolutionManager.GetLowestScale(960, 640), 4);
		Assert.Equal(1.2f, ResolutionManager.GetHighestScale(960, 640), 4);
		Assert.Equal(1.2f, ResolutionManager.GetHighestRatio(), 4);
		Assert.True(ResolutionManager.isIPad());
		Assert.False(ResolutionManager.isIPhone5());
		Assert.Equal(0, ResolutionManager.GetXOffsetRight() + ResolutionManager.GetYOffsetDown());

		Screen.width = 1136; Screen.height = 640;
		Assert.Equal(1 + 176f / 960, ResolutionManager.GetScaleX(960, 640), 4);
		Assert.Equal(88, ResolutionManager.GetXOffset(960, 640));
		Assert.Equal(1, ResolutionManager.GetLowestScale(960, 640), 4);
		Assert.Equal(1136f / 960, ResolutionManager.GetHighestRatio(), 4);
		Assert.True(ResolutionManager.isIPhone5());
		Assert.False(ResolutionManager.isIPad());
		Assert.Equal(-169, ResolutionManager.GetXOffsetLeft());
		Assert.Equal(0, ResolutionManager.GetYOffsetUp());
		// The background is widened to 1362/1024 and moved by the -169 left offset: 5 - 169 =
		// -164.
		MovieClip bg = new MovieClip(); bg.x = 5;
		ResolutionManager.SetBackgroundScale(bg);
		Assert.Equal(1362f / 1024, bg.scaleX, 4);
		Assert.Equal(1, bg.scaleY, 4);
		Assert.Equal(-164, bg.x);
		bg.x = 10.7f; bg.y = 3;
		// Moves by (5, 50): 10.7 truncates to 10, so 10 + 5 = 15, and 3 + 50 = 53.
		new ResolutionManager().MoveDisplayObjectOf(bg, 5, 50);
		Assert.Equal(15, bg.x);  // start truncated to int
		Assert.Equal(53, bg.y);

		Screen.width = 2048; Screen.height = 1536;
		Assert.True(ResolutionManager.isIPad());
		Assert.Equal(1 - 256f / 960, ResolutionManager.GetScaleX(960, 640), 4);
		Assert.Equal(-53, ResolutionManager.GetXOffset(960, 640));
		Assert.Equal(1.2f, ResolutionManager.GetLowestScale(960, 640), 4);
		// Screen is static, so the 4:3 size is put back for the other tests.
		Assert.Equal(1.2f, ResolutionManager.GetHighestRatio(), 4);		Screen.width = 1024; Screen.height = 768;
	}

	[Fact]
	public void ScaleBoundsAt1900And500Pixels()
	{
		// At 1000 high, 1900 wide gives 1000/640 = 1.5625 but one pixel more drops to 1.2; at 400
		// high, 500 wide gives 500/960 and 400/640 = 0.625, and 499 wide makes GetHighestRatio 1.
		Screen.height = 1000;
		Screen.width = 1900;
		Assert.Equal(1.5625f, ResolutionManager.GetLowestScale(960, 640), 4);
		Screen.width = 1901;
		Assert.Equal(1.2f, ResolutionManager.GetLowestScale(960, 640), 4);
		Screen.width = 500; Screen.height = 400;
		Assert.Equal(500f / 960, ResolutionManager.GetLowestScale(960, 640), 4);
		Assert.Equal(0.625f, ResolutionManager.GetHighestScale(960, 640), 4);
		Screen.width = 499;
		Assert.Equal(1, ResolutionManager.GetHighestRatio(), 4);
		Screen.width = 1024; Screen.height = 768;
	}

	/// <summary>
	/// Builds the start-up scene at 800x600 with the given platform and page values, runs one
	/// frame, then blanks the page values so later tests do not inherit them.
	/// </summary>
	static HB_FullInit Hb(RuntimePlatform p, string src, string url)
	{
		Harness.Reset(800, 600);
		Application.platform = p; Application.srcValue = src; Application.absoluteURL = url;
		HB_FullInit hb = new GameObject("HB_FullInit").AddComponent<HB_FullInit>();
		hb.texture = new GameObject("Background").AddComponent<GUITexture>();
		Player.Frame();
		Application.srcValue = Application.absoluteURL = "";
		return hb;
	}

	[Fact]
	public void HbSceneStartsTheGameFullScreenInEnglish()
	{
		CultureInfo was = CultureInfo.CurrentUICulture;
		// Under a French UI culture the start-up scene still picks English; only Harness.Start
		// switches the language to French.
		CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
		try
		{
			HB_FullInit hb = Hb(RuntimePlatform.Android, "", "");
			Assert.Contains("AfterIntro End", Harness.log.ToString());
			Assert.NotNull(DM_Main.getinstance());
			Assert.True(hb && !Player.hasQuit);
			Rect p = hb.texture.pixelInset;
			// The background inset is centred on the 800x600 screen.
			Assert.Equal(new[] { -400f, -300, 800, 600 }, new[] { p.x, p.y, p.width, p.height });
			Assert.Equal("en", TextFactory.getinstance().language);
			Harness.Start();
			Assert.Equal("fr", TextFactory.getinstance().language);
		}
		finally { CultureInfo.CurrentUICulture = was; }
	}

	[Fact]
	public void HbSiteLockRedirectsAndRemovesItselfOffTheSite()
	{
		// Two off-site cases: a Windows web player under another file name on a local page, and an
		// OS X web player under WebPlayer.unity3d on another host; both redirect the page, which
		// stops the player, and destroy the behaviour and its GameObject.
		foreach (HB_FullInit hb in new[] {
			Hb(RuntimePlatform.WindowsWebPlayer, "Other.unity3d", "file:///C:/game.html"),
			Hb(RuntimePlatform.OSXWebPlayer, "WebPlayer.unity3d", "http://www.other.example/game.html") })
		{
			Assert.Contains("ExternalEval: top.location.href=", Harness.log.ToString());
			Assert.False(hb);
			Assert.False(hb.gameObject);
			Assert.True(Player.hasQuit);
		}
		HB_FullInit h = new HB_FullInit();
		// A file page passes with an empty key; an http page passes with the key in its address
		// and fails without it, as does an empty address.
		Assert.True(h.IsInSite("file:///C:/game.html", ""));
		Assert.False(h.IsInSite("http://x.example/", ""));
		Assert.True(h.IsInSite("http://www.lic.example/g.html", "lic"));
		Assert.False(h.IsInSite("http://www.other.example/", "lic"));
		Assert.False(h.IsInSite("", "lic"));
	}
}
