/*
 * Builds a scrolling gallery of plates cloned from template plates. Each plate is filled with a
 * character clone or with a cross-promotion icon at slots read from the "PromoPosition"
 * preference, and the plates' reveal animations are staggered. Anchor plates collected during
 * layout drive the pagination buttons: tapping a button makes Update glide the content toward that
 * button's anchor, and scrolling updates which button is highlighted. A self-restarting coroutine
 * plays a random animation on a character currently on screen, picked from the list TakeAnimObj
 * rebuilds. On a language change, promo icons are removed, characters shift up into the freed
 * plates, empty plates are destroyed and pagination is rebuilt, while tapping a plate stores the
 * visible run of plates for ReInitPlates to read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using Beldero.Utils;
using MTK.Services.CrossPromotion;
using UnityEngine;

/// <summary>
/// The static Instance is set in Awake by the first controller to wake. The layout, pagination and
/// animation paths share the lists below, so InitPlates has to run before InitPagination and
/// TakeAnimObj.
/// </summary>
public class GalleryController : BaseBehavior {



	#region стэйт/закрытие вьюшек (скрол лок)

	/// <summary>
	/// Handler for the "MageAppUIViewEvent.BeforeCreateUIView" message. The cross-promotion, in-app
	/// and settings views also enable the GameController's cashWall, while gallery dragging is
	/// disabled for every view mode.
	/// </summary>
	private void BeforeCreateUIView(MageAppUIViewMode menuMode){
		if(menuMode == MageAppUIViewMode.CrossPromotionView||menuMode == MageAppUIViewMode.InAppView || menuMode == MageAppUIViewMode.SettingsView){
			MonoBehaviourSingleton<GameController>.Instance.cashWall.enabled = true;
		}
		_scrollRect.DisableDrag();
	}

	/// <summary>
	/// Undoes BeforeCreateUIView: dragging comes back whenever any view closes, and cashWall is
	/// disabled only for the same three modes.
	/// </summary>
	private void AfterCloseUIView(MageAppUIViewMode menuMode){
		if(menuMode == MageAppUIViewMode.CrossPromotionView||menuMode == MageAppUIViewMode.InAppView || menuMode == MageAppUIViewMode.SettingsView){
			MonoBehaviourSingleton<GameController>.Instance.cashWall.enabled = false;
		}
		_scrollRect.EnableDrag();
	}

	/// <summary>
	/// Only the cross-promotion mode enables cashWall here; UnLockGallery disables it for three
	/// modes.
	/// </summary>
	private void LockGallery(MageAppUIViewMode menuMode, bool isShowUIView) { 
		if(menuMode == MageAppUIViewMode.CrossPromotionView){
			MonoBehaviourSingleton<GameController>.Instance.cashWall.enabled = true;
		}
	}

	private void UnLockGallery(MageAppUIViewMode menuMode) { 
		if(menuMode == MageAppUIViewMode.CrossPromotionView||menuMode == MageAppUIViewMode.InAppView || menuMode == MageAppUIViewMode.SettingsView){
			 MonoBehaviourSingleton<GameController>.Instance.cashWall.enabled = false;
		}
	}
	#endregion

	#region смена языка

	/// <summary>
	/// Refreshes the visible-character list two seconds later. InitPlates calls it whenever its
	/// per-block counter reaches 9, and ShowFirstPage calls it once at its tenth plate.
	/// </summary>
	private void AfterInit() {
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(2f, () => {
			TakeAnimObj();
		}));
	}
	#endregion

	[InspectorCategory("Gallery")]
	public GameObject scrollView;

	[InspectorCategory("Gallery")]
	public GameObject scrollViewContent;

	/// <summary>
	/// Templates are used in order, and the sequence restarts when it runs out. Each restart shifts
	/// the next block down by the span from firstCircle to the last template.
	/// </summary>
	[InspectorCategory("Gallery")]
	public List<GameObject> galleryCircles = new List<GameObject>();

	[InspectorCategory("Gallery")]
	public GameObject firstCircle;

	[InspectorCategory("Gallery")]
	public GameObject charactersRootPath;

	[InspectorCategory("Gallery")]
	public GalleryRenderController renderBaseObject;

	[InspectorCategory("Gallery")]
	public GameObject origLock;

	/// <summary>
	/// Overwritten in Start by the "Locks" preference (default 4). It is the number of characters,
	/// counted from the end of the list, that receive a lock.
	/// </summary>
	[InspectorCategory("Gallery")]
	public int amountLock;

	/// <summary>
	/// Added to a fixed 3 s in StarRandAnimation, so random animations start delayBeforePlay + 3
	/// seconds apart.
	/// </summary>
	[InspectorCategory("Gallery")]
	[InspectorComment("Задержка между проигрыванием рандомных анимаций")]
	public float delayBeforePlay;

	[InspectorCategory("Gallery")]
	public GameObject newAppPromo;

	/// <summary>
	/// One-based gallery slots that hold promo icons. Slot 1 is firstCircle, and slot n is the
	/// clone numbered n - 1. CheckCountAds and CheckPosAdsErrors trim this list against the icons
	/// available.
	/// </summary>
	private List<int> posADS = new List<int>();

	[InspectorCategory("Gallery")]
	[InspectorComment("Материалы и меши для качественных текстур для IOS")]
	public Mesh bodyMesh;

	[InspectorCategory("Gallery")]
	public Material unifyMat;

	[InspectorCategory("Gallery")]
	public Mesh unifyMesh;

	[InspectorCategory("Gallery")]
	public Material small_to_SmallMat;

	[InspectorCategory("Gallery")]
	public Mesh small_to_SmallMesh;

	/// <summary>
	/// Plates that start a pagination page, with firstCircle first. Entry i is the scroll target of
	/// pagination button i.
	/// </summary>
	private List<GameObject> _anchorObjects = new List<GameObject>();

	private int countOfPlateOnSreen = -1;

	/// <summary>
	/// Maps plate name to content name (a character or an icon), filled as plates are filled.
	/// SearchClickObj and SetPoolObjOnScreen read it by position with ElementAt, so they rely on
	/// its order following fill order.
	/// </summary>
	private Dictionary<string, string> currGallery = new Dictionary<string, string>();

	/// <summary>
	/// The run of gallery entries that was on screen at the last stored tap, rebuilt by
	/// SetPoolObjOnScreen.
	/// </summary>
	private Dictionary<string, string> currPoolObjOnScreen = new Dictionary<string, string>();

	#region задержка у появления плейтов

	/// <summary>
	/// A clone at block position j is revealed after timeToAct[j + 1] seconds, so the first clone
	/// appears at 0.4 s and the sixth at 1.7 s. Index 0 is never used for clones.
	/// </summary>
	private float[] timeToAct = new float[]{
		0, 0.4f, 0.65f, 0.9f, 1.15f, 1.4f, 1.7f, 1.95f, 1.95f, 1.95f, 1.95f, 1.95f, 1.35f, 1.35f, 1.35f
	}; //total time = 1,95 + 1,35

	#endregion

	/// <summary>
	/// Plates that received a character. TakeAnimObj scans this list until MoveCharacter runs, and
	/// after that it scans _allInstPlate.
	/// </summary>
	private List<UnityEngine.GameObject> _allInstPlateWithCharacter = new List<UnityEngine.GameObject>();

	/// <summary>
	/// Plates that received a promo icon. A non-empty list is what makes OnAppLanguageChanged
	/// rebuild the layout, and DeleteEmptyPlate uses its count.
	/// </summary>
	private List<UnityEngine.GameObject> _allInstPlateWithCrossPromo = new List<UnityEngine.GameObject>();

	/// <summary>
	/// Every plate in layout order, with firstCircle at index 0.
	/// </summary>
	private List<UnityEngine.GameObject> _allInstPlate = new List<UnityEngine.GameObject>();

	private List<GalleryItemController> _allCharacters = new List<GalleryItemController>();

	private List<string> _allCharacterName = new List<string>();

	private CustomScreen.StageSize _stageSize;



	private IEnumerator _workingAnimCor;

	private List<GalleryItemController> _goForRandAnim = new List<GalleryItemController>();

	[InspectorCategory("Pagination")]
	public GameObject paginationContainer;

    [InspectorCategory("Pagination")]
    public float paginationScrollSpeed;

    [InspectorCategory("Pagination")]
    public List<GameObject> paginationBtns = new List<GameObject>();

	private List<PaginationButton> _instPagBtn = new List<PaginationButton>();

    private PaginationButton _currentPagBtn;

	/// <summary>
	/// Next template in _allCharacters to place. It only grows, so each character is placed at most
	/// once, and _allCharacterName indices follow it.
	/// </summary>
	private int _characterIndex;

	private int _countItems;

	private float _yStagePos;

	private float _scrollViewContentHeight;

	internal Vector2 _saveMousePos;

	/// <summary>
	/// Characters still to place without a lock. It is set in Start and decremented for each
	/// unlocked character.
	/// </summary>
	private int _countBack;

	/// <summary>
	/// Set by MoveCharacter. From then on TakeAnimObj reads characters from the plates themselves
	/// rather than from _allInstPlateWithCharacter.
	/// </summary>
	private bool _wasDeleteCrossPromo;

	private ScrollRectMT _scrollRect;

	/// <summary>
	/// Cursor into the icon list, advanced by SetCrossPromotion. It is never reset, so promo slots
	/// beyond the icon count stay empty.
	/// </summary>
	private int _numIcon;

	private bool _isMove;

	private bool _isShowUIView;

	internal RandomNotRepeat rndm = null;

	public static GalleryController Instance;

	protected override void Awake() {
		Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.BeforeCreateUIView",BeforeCreateUIView);
		Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", AfterCloseUIView);

		GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged += OnAppLanguageChanged;

		// Comma-separated slot numbers: "1,4,7" becomes [1, 4, 7]. A missing preference yields no
		// promo slots, and a non-numeric entry makes Convert.ToInt32 throw.
		string setAdPos = PlayerPrefs.GetString("PromoPosition");

		if(!string.IsNullOrEmpty(setAdPos)){
			string[] tmpStr = setAdPos.Split(new char[]{','});

			for(int i = 0; i < tmpStr.Length; i++){
				posADS.Add(Convert.ToInt32(tmpStr[i]));
			}
		}


		// Later controllers do not replace the first Instance.
		if(!Instance) Instance = this;
	}

	void Start() {
        // Update moves the content by a fixed fraction of the remaining distance each frame, so
        // the frame rate also sets the pagination scroll speed.
        Application.targetFrameRate = 60;
		// Passing true includes inactive children, so hidden templates are collected too. Their
		// order fixes the order in which characters fill plates.
		charactersRootPath.GetComponentsInChildren(true, _allCharacters);

		_scrollRect = scrollView.GetComponent<ScrollRectMT>();

		_stageSize.CalcStageSize();
		_yStagePos = _stageSize.LeftBottomBorder.y;

		amountLock = PlayerPrefs.GetInt("Locks", 4);

		// With 10 characters and 4 locks, _countBack is 6: characters 0 to 5 stay unlocked and 6
		// to 9 get locks. With fewer characters than locks it stays 0, so every character is
		// locked.
		if(_allCharacters.Count >= amountLock){
			_countBack = _allCharacters.Count - amountLock;
		}

		// Sized to the character count because SetCharacters stores each clone's animations at its
		// character index.
		Caltavel_StartScrn.Instance.persesAnim = new Animation[_allCharacters.Count];
		Caltavel_StartScrn.Instance.framesAnim = new Animation[_allCharacters.Count];

		// InitPagination derives the page count from the content height built here and pairs its
		// buttons with the anchors gathered here.
		InitPlates();
		InitPagination();
	}

	void Update() {
		// A press counts only while the scroll rect is enabled, so presses are ignored during a
		// glide, which disables it. The press records the pointer and checks whether a pagination
		// button, matched by object name, was hit.
		if(InputMT.GetMouseButtonDown(0) && _scrollRect.enabled){
			_saveMousePos = CustomScreen.GetMousePos();

			Transform clickObj = CustomScreen.GetClickObj2D();

			if(!clickObj) return;

			if(_instPagBtn.Exists(x => x.gameObject.name == clickObj.gameObject.name) && _currentPagBtn){
				_currentPagBtn.SetBtnState(false);
				_currentPagBtn = _instPagBtn.Find(x => x.gameObject.name == clickObj.gameObject.name);
				_currentPagBtn.SetBtnState(true);
				_isMove = true;
				_scrollRect.enabled = false;
			}
		}

        // Glides toward the selected button's anchor. Each frame the content moves by
        // paginationScrollSpeed times the remaining vertical distance, so the motion slows as it
        // closes in.
        if(_isMove){
            int tmpNum = _instPagBtn.FindIndex(x => x == _currentPagBtn);
            Vector3 scrollViewContentPos = scrollViewContent.transform.localPosition;
            Vector3 newContentPos;

            // The last button targets the end of the content: content y becomes content height
            // minus the viewport height plus 100, e.g. 5400 - 1600 + 100 = 3900.
            if(tmpNum == _instPagBtn.Count-1){
				newContentPos = new Vector3 (
					_anchorObjects[tmpNum].transform.localPosition.x, (
						_scrollViewContentHeight - base.gameObject.transform.parent.GetComponent<RectTransform>().rect.height + 100
					) * (-1), _anchorObjects[tmpNum].transform.localPosition.z);
			}else{
				// Other anchors target the anchor's local y raised by half its height plus 200
				// when it lies left of world x = 0, or by its full height otherwise. The negated
				// result is the content position to reach. Example: a 600-unit anchor at local y
				// -1200 on the right gives a target of 600.
				if(_anchorObjects[tmpNum].transform.position.x < 0){
	                newContentPos =
						new Vector3(
							_anchorObjects[tmpNum].transform.localPosition.x,
							_anchorObjects[tmpNum].transform.localPosition.y + _anchorObjects[tmpNum].GetComponent<RectTransform>().rect.height / 2 + 200,
							_anchorObjects[tmpNum].transform.localPosition.z
						);
				}else{
                	newContentPos =
						new Vector3(
							_anchorObjects[tmpNum].transform.localPosition.x,
							_anchorObjects[tmpNum].transform.localPosition.y + _anchorObjects[tmpNum].GetComponent<RectTransform>().rect.height,
							_anchorObjects[tmpNum].transform.localPosition.z
						);
				}
			}

			// x is zeroed so the glide is purely vertical, and z is dropped by the Vector2
			// conversion.
			Vector2 dist = -1 * newContentPos - scrollViewContentPos;
			dist.x = 0;

			// With speed 0.1 and 600 units to go, the content moves 60 units this frame, then 54,
			// and so on.
			scrollViewContent.transform.Translate(dist * paginationScrollSpeed);
			_scrollRect.EnableDrag();
			// Within 30 units the glide stops, scrolling returns and the visible-character list is
			// rebuilt.
			if(dist.y >= -30 && dist.y <= 30){
				_isMove = false;
				_scrollRect.enabled = true;
				TakeAnimObj();
			}
        }
	}


	#region  инициализация плейтов
	/// <summary>
	/// Lays out the gallery once. firstCircle takes slot 1, and one clone is made for each
	/// remaining item. Each clone is positioned, tinted, scheduled for a delayed reveal, tested as
	/// an anchor and filled according to posADS. Content height grows per plate and is applied at
	/// the end.
	/// </summary>
	private void InitPlates() {

		List<MTK.Services.CrossPromotion.PromoIconCopy> iconCtrls = GlobalSingletonBehaviour<MTK.Services.CrossPromotion.CrossManager>.instance.GetIconCopiesForCurrentLanguage();
		// Trimming comes before counting so that positions without an icon, or beyond the gallery,
		// are dropped along with any surplus icons.
		CheckCountAds(iconCtrls);
		CheckPosAdsErrors(iconCtrls);

		#region колличество объектов
		// Example: 3 icons and 10 characters give 13 items, which means firstCircle plus 12
		// clones.
		if(iconCtrls.Count > 0){
			_countItems = iconCtrls.Count + _allCharacters.Count;

		}else{
			_countItems = _allCharacters.Count;
		}
		#endregion

		// i marks the k value where the current block began, so i - k is the position within the
		// block.
		int i = _countItems-1;
		float plusHeight = 0f;
		int canScroll = 0;

		_scrollViewContentHeight = scrollViewContent.GetComponent<RectTransform>().rect.height;
		int crossPromoIndex = 2;
		// firstCircle holds a promo only when slot 1 is listed and at least one icon exists.
		if(posADS.Exists(x => x == 1) && iconCtrls.Count > 0){
			SetCrossPromotion(firstCircle.name, firstCircle, iconCtrls);
		}else {
			SetCharacters(firstCircle.name, firstCircle);
		}

		_anchorObjects.Add(firstCircle);
		_allInstPlate.Add(firstCircle);


		// firstCircle is animated immediately rather than through the delayed reveal used for
		// clones.
		Anim.PlayWithSound(firstCircle.GetComponent<GalleryPlateController>().playGameObj.FindChild("Unit"), "Unit", 1, false, WrapMode.Default, 1, null, true);
     	firstCircle.GetComponent<GalleryPlateController>().PlayBubbles();

        #region выполнение основного алгоритма


		// k counts down from items - 1 to 1, one clone per step. numPlates numbers the clones from
		// 1 for their names, and m is recomputed on every pass.
		for (int j = 0, k = _countItems - 1,m = 0,numPlates = 1; k >= 1; j++,k--,m++,numPlates++) {
            // Block wrap. Example: with 5 templates and 12 items, clones 1-5 and 6-10 use
            // templates 0-4, and clone 11 uses template 0 again, two spans lower.
            if(j == galleryCircles.Count){
                i = k;
                plusHeight += galleryCircles[galleryCircles.Count - 1].transform.localPosition.y - firstCircle.transform.localPosition.y;
                j = 0;
            }
			// Fires whenever j is 9, which needs blocks of at least ten templates.
			if(j == 9){
				AfterInit();
			}

            // Normally i - k stays below the template count, giving offset 0 and m = i - k. A
            // larger gap lowers the plate a further 5700 units per extra block.
            int offset = 0;
            if((i-k)/galleryCircles.Count >= 2){
                offset = ((i-k) / galleryCircles.Count);
                m = (i-k) - (galleryCircles.Count * offset);
            }else if((i-k) > galleryCircles.Count-1){
                offset = 1;
                m = (i-k) - galleryCircles.Count;
            }else{
                m = (i-k);
            }

			GameObject instCircle = Instantiate(galleryCircles[m]);
            // Keeps the text before the first underscore and appends the clone number, e.g.
            // PS_3(Clone) becomes PS_5 for clone 5. The letters kept here later choose the S, M or
            // B sizing.
            string[] tmpStr = instCircle.name.Split('_');
            instCircle.name = tmpStr[0] + '_' + numPlates;

			// Each plate adds 59 % of its height, e.g. 590 for a 1000-unit plate. DeleteEmptyPlate
			// subtracts the same share.
			_scrollViewContentHeight += instCircle.GetComponent<RectTransform>().rect.height * 0.59f;

			instCircle.transform.parent = firstCircle.transform.parent;
			instCircle.transform.localScale = new Vector3(1f,1f,1f);
            instCircle.transform.localPosition = new Vector3(
				galleryCircles[m].transform.localPosition.x,
				galleryCircles[m].transform.localPosition.y + plusHeight + offset * -5700,
				galleryCircles[m].transform.localPosition.z
			);

			SetVertexColor[] bubbleParts = instCircle.FindChild("Unit").FindChild("Bubbles").GetComponentsInChildren<SetVertexColor>();
			SetVertexColor bodyColor = instCircle.FindChild("Unit").FindChild("Body").transform.Find("Body").GetComponent<SetVertexColor>();

			for (int z = 0; z < bubbleParts.Length; z++){
				bubbleParts[z].color = bodyColor.color;
			}

			// Caps j itself at 12 once it passes 13, so timeToAct[num + 1] stays in range. Later
			// plates of a long block then share the 1.35 s delay.
			if(timeToAct.Length - 2 < j){
				j = timeToAct.Length - 3;
			}

            int num = j;

			// canScroll is shared by all callbacks of this call, so this path re-enables scrolling
			// in the tenth callback to run, and never with fewer than ten clones. Each callback
			// gets its own instCircle because that variable is declared inside the loop.
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(timeToAct[num+1], () => {
				if(canScroll == 9){
					_scrollRect.enabled = true;
				}
                instCircle.GetComponent<GalleryPlateController>().playGameObj.SetActive(true);
				// Only locked plates carry a child named "_lock" (see SetCharacters), so the lock
				// animation plays just for them.
				if(MgUnityExtension.FindChild(instCircle, "_lock")){
	                Anim.PlayWithSound(MgUnityExtension.FindChild(instCircle, "_lock"), "animLock", 1, false, WrapMode.Default, 1, null, true);
				}

				instCircle.GetComponent<GalleryPlateController>().PlayBubbles();

                canScroll++;
			}));

			// The anchor test reads world corners, so it must run after the plate is positioned.
			DefineAnchorObj(instCircle);

			if(posADS.Exists(x => x == crossPromoIndex)){
				SetCrossPromotion(instCircle.name, instCircle, iconCtrls);
			}else {
				SetCharacters(instCircle.name, instCircle);
			}
			crossPromoIndex ++;
			_allInstPlate.Add(instCircle);
		}
		#endregion

        scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, _scrollViewContentHeight);

	}
	#endregion

	#region реинициализация плейтов

	/// <summary>
	/// Lays out again like InitPlates but without staggered reveals. Each clone also gets its own
	/// copies of the body mesh and of the size-matched mesh and material. The stored tap state then
	/// picks the pool of plates that were on screen, and ShowFirstPage replays the reveal when
	/// there is none or the pool starts at the first entry.
	/// </summary>
	private void ReInitPlates() {

		List<MTK.Services.CrossPromotion.PromoIconCopy> iconCtrls = GlobalSingletonBehaviour<MTK.Services.CrossPromotion.CrossManager>.instance.GetIconCopiesForCurrentLanguage();
		CheckCountAds(iconCtrls);
		CheckPosAdsErrors(iconCtrls);

		#region колличество объектов
		if(iconCtrls.Count > 0){
			_countItems = iconCtrls.Count + _allCharacters.Count;

		}else{
			_countItems = _allCharacters.Count;
		}
		#endregion

		int i = _countItems-1;
		float plusHeight = 0f;

		_scrollViewContentHeight = scrollViewContent.GetComponent<RectTransform>().rect.height;
		int crossPromoIndex = 2;

		if(posADS.Exists(x => x == 1) && iconCtrls.Count > 0){
			SetCrossPromotion(firstCircle.name, firstCircle, iconCtrls);
		}else {
			SetCharacters(firstCircle.name, firstCircle);
		}

		_anchorObjects.Add(firstCircle);
		_allInstPlate.Add(firstCircle);

		Anim.PlayWithSound(firstCircle.GetComponent<GalleryPlateController>().playGameObj.FindChild("Unit"), "Unit", 1, false, WrapMode.Default, 1, null, true);
     	firstCircle.GetComponent<GalleryPlateController>().PlayBubbles();

        #region выполнение основного алгоритма
		for (int j = 0, k = _countItems-1,m = 0,numPlates = 1; k >= 1; j++,k--,m++,numPlates++) {
            if(j == galleryCircles.Count){
                i = k;
                plusHeight += galleryCircles[galleryCircles.Count - 1].transform.localPosition.y - firstCircle.transform.localPosition.y;
                j = 0;
            }

            int offset = 0;
            if((i-k)/galleryCircles.Count >= 2){
                offset = ((i-k) / galleryCircles.Count);
                m = (i-k) - (galleryCircles.Count * offset);
            }else if((i-k) > galleryCircles.Count-1){
                offset = 1;
                m = (i-k) - galleryCircles.Count;
            }else{
                m = (i-k);
            }

			GameObject instCircle = Instantiate(galleryCircles[m]);
            string[] tmpStr = instCircle.name.Split('_');
            instCircle.name = tmpStr[0] + '_' + numPlates;

			_scrollViewContentHeight += instCircle.GetComponent<RectTransform>().rect.height * 0.59f;

			instCircle.transform.parent = firstCircle.transform.parent;
			instCircle.transform.localScale = new Vector3(1f,1f,1f);
            instCircle.transform.localPosition = new Vector3(
				galleryCircles[m].transform.localPosition.x,
				galleryCircles[m].transform.localPosition.y + plusHeight + offset * -5700,
				galleryCircles[m].transform.localPosition.z
			);

			#region Логика изменения дейсвтия
			GameObject gInBubbles = MgUnityExtension.FindChild(MgUnityExtension.FindChild(instCircle, "Unit"), "Bubbles");
			SetVertexColor[] gInBubblesParts = gInBubbles.GetComponentsInChildren<SetVertexColor>();

			GameObject gIn = MgUnityExtension.FindChild(MgUnityExtension.FindChild(instCircle, "Unit"), "Body").transform.Find("Body").gameObject;
			SetVertexColor gInsvc = gIn.GetComponent<SetVertexColor>();

			for (int z = 0; z < gInBubblesParts.Length; z++){
				gInBubblesParts[z].color = gInsvc.color;
			}
			#endregion

			#region КОСТЫЛь(удаление призрачных шляпок/торов)
			// Fresh copies of bodyMesh replace the mesh on the two body parts, so these plates
			// stop sharing that mesh.
			instCircle.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<MeshFilter>().sharedMesh = Instantiate(bodyMesh);
			instCircle.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<MeshFilter>().sharedMesh = Instantiate(bodyMesh);

			Mesh tmpMeshFilter = instCircle.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<MeshFilter>().sharedMesh;

			// The current mesh decides the replacement pair: a plate built with unifyMesh gets
			// copies of unifyMat and unifyMesh, and any other plate gets the small_to_Small pair.
			if(tmpMeshFilter == unifyMesh){
				instCircle.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = Instantiate(unifyMat);
				instCircle.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<MeshFilter>().sharedMesh = Instantiate(unifyMesh);
			}else{
				instCircle.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = Instantiate(small_to_SmallMat);
				instCircle.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<MeshFilter>().sharedMesh = Instantiate(small_to_SmallMesh);
			}
			#endregion

			DefineAnchorObj(instCircle);
			if(posADS.Exists(x => x == crossPromoIndex)){
				SetCrossPromotion(instCircle.name, instCircle, iconCtrls);
			}else {
				SetCharacters(instCircle.name, instCircle);
			}
			crossPromoIndex ++;

			_allInstPlate.Add(instCircle);

		}

		int indexCurrObj = SearchClickObj();
		if(indexCurrObj >= 0){
			SetPoolObjOnScreen(indexCurrObj);
		}

		// The count is checked first so ElementAt(0) is never called on an empty pool.
		if(currPoolObjOnScreen.Count == 0 || currGallery.ElementAt(0).Key == currPoolObjOnScreen.ElementAt(0).Key){
			ShowFirstPage();
		}

		#endregion

        scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, _scrollViewContentHeight);
	}



	/// <summary>
	/// Returns the last currGallery position whose content name equals "NameOfPers", or -1 when
	/// that preference is missing, empty or not found.
	/// </summary>
	int SearchClickObj(){
		string origNamePers = String.Empty;
		int numNamePers = -1;

		if(PlayerPrefs.HasKey("NameOfPers")){
			origNamePers = PlayerPrefs.GetString("NameOfPers");
		}

		if(!string.IsNullOrEmpty(origNamePers)){

			for(int i = 0; i < currGallery.Count; i++){
				if(currGallery.ElementAt(i).Value == origNamePers){
					numNamePers = i;
				}
			}
		}

		return numNamePers;
	}

	/// <summary>
	/// Rebuilds the on-screen run around position index from the stored run length and the tapped
	/// plate's place in it. Entries from index forward come first, then earlier ones, reversed
	/// twice to keep gallery order. Example: length 5, place 2, index 7 adds 7, 8, 9, then 6 and 5,
	/// ending as 5 to 9.
	/// </summary>
	void SetPoolObjOnScreen(int index){
		int countPlate = PlayerPrefs.GetInt("CountOfPlateInList");
		int numCurrObj = PlayerPrefs.GetInt("NumOfPlateInList");
		int countPlateOnScreen = countPlate - numCurrObj;

		for(int i = 0; i < countPlateOnScreen; i++){
			currPoolObjOnScreen.Add(currGallery.ElementAt(index + i).Key, currGallery.ElementAt(index + i).Value);
		}

		int countRemain = countPlate - currPoolObjOnScreen.Count;
		// Skipped when nothing is missing or when nothing was added.
		if (countRemain > 0 && countRemain != countPlate) {
			currPoolObjOnScreen = currPoolObjOnScreen.Reverse().ToDictionary(x => x.Key, x => x.Value);

			for(int i = 1; i <= countRemain; i++){
				currPoolObjOnScreen.Add(currGallery.ElementAt(index-i).Key, currGallery.ElementAt(index-i).Value);
			}

			currPoolObjOnScreen = currPoolObjOnScreen.Reverse().ToDictionary(x => x.Key, x => x.Value);
		}
	}

	/// <summary>
	/// Reveals every plate with delays rising 0.25 s per plate up to the tenth (2.5 s), and all
	/// later plates share that 2.5 s.
	/// </summary>
	void ShowFirstPage(){
		int canScroll = 0;
		int numPlate = 0;
		float waitThenFrameAct = 0;
		for(int j = 0; j < _allInstPlate.Count; j++){

			if(j == 9){
				AfterInit();
			}
			if(j < 10){
				waitThenFrameAct += 0.25f;
			}

			// numPlate is shared and advanced by each callback, so the nth callback to run reveals
			// the nth plate whatever its j.
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitThenFrameAct, () => {
				if(canScroll == 9){
					_scrollRect.enabled = true;
				}

				_allInstPlate[numPlate].GetComponent<GalleryPlateController>().playGameObj.SetActive(true);

				if(MgUnityExtension.FindChild(_allInstPlate[numPlate], "_lock")){
					Anim.PlayWithSound(MgUnityExtension.FindChild(_allInstPlate[numPlate], "_lock"), "animLock", 1, false, WrapMode.Default, 1, null, true);
				}

				_allInstPlate[numPlate].GetComponent<GalleryPlateController>().PlayBubbles();

				canScroll++;
				numPlate ++;
			}));
		}

	}







	#endregion



	#region земена языка









	/// <summary>
	///  нажатие на плейт
	/// </summary>
	internal void CatchPlateOnScreen(GameObject clickObj, string clickPersName){
		// Records a tap for ReInitPlates. It finds the plates on screen, locates the tapped plate,
		// adjusts the run toward countOfPlateOnSreen, then stores the run length, the tapped
		// plate's place in it and the character name.
		List<GameObject> currListPlateOnScreen = new List<GameObject>();
		int currNumOfClickObj = -1;
		int numOfClickObjInCurrListPlate = -1;



		currListPlateOnScreen = FirstCatchPlate();

		currNumOfClickObj = DetectNumClickObj(clickObj);

		currListPlateOnScreen = CheckCurrListPlate(currListPlateOnScreen, currNumOfClickObj);
		currListPlateOnScreen = SecondCheckCurrListPlate(currListPlateOnScreen, clickObj, currNumOfClickObj);

		numOfClickObjInCurrListPlate = NumClickObjInCurrListPlate(currListPlateOnScreen, clickObj);

		PlayerPrefs.SetInt("NumOfPlateInList", numOfClickObjInCurrListPlate);
		PlayerPrefs.SetString("NameOfPers", clickPersName);
		PlayerPrefs.SetInt("CountOfPlateInList", currListPlateOnScreen.Count);
	}





	/// <summary>
	/// Collects, in layout order, plates whose top-left corner (index 1 of GetWorldCorners) is
	/// below the stage top + 75 and whose bottom-left corner (index 0) is above the stage bottom -
	/// 75. Each plate is activated first.
	/// </summary>
	List<GameObject> FirstCatchPlate(){
		List<GameObject> tempListPlate = new List<GameObject>();

		for(int i = 0; i < _allInstPlate.Count; i++){
			_allInstPlate[i].SetActive(true);
			Vector3[] corners = new Vector3[4];
			_allInstPlate[i].GetComponent<RectTransform>().GetWorldCorners(corners);

			if(corners[1].y < _stageSize.RightTopBorder.y + 75){
				if(corners[0].y > _stageSize.LeftBottomBorder.y - 75){
					tempListPlate.Add(_allInstPlate[i]);
				}
			}

		}

		return tempListPlate;
	}

	/// <summary>
	/// Position of clickObj in _allInstPlate by reference, or -1 if absent.
	/// </summary>
	int DetectNumClickObj(GameObject clickObj){
		int numClickObj = -1;

		for(int i = 0; i < _allInstPlate.Count; i++){
			if(ReferenceEquals(_allInstPlate[i], clickObj)){
				numClickObj = i;
			}
		}

		return numClickObj;
	}

	/// <summary>
	/// When the run falls short and the tap was found: a tap in the first half appends the plate
	/// whose index equals the run's length, and a tap in the second half inserts at the front the
	/// plate at Count - length - 1. A tap exactly at Count/2 changes nothing.
	/// </summary>
	List<GameObject> CheckCurrListPlate(List<GameObject> currListPlate, int currNumOfClickObj){

		if(countOfPlateOnSreen != currListPlate.Count){

			int residue = countOfPlateOnSreen-currListPlate.Count;
			if(residue > 0 && currNumOfClickObj >= 0){
				if(currNumOfClickObj < _allInstPlate.Count/2){
					for(int i = 0; i < residue ; i++){
						currListPlate.Add(_allInstPlate[currListPlate.Count]);
					}
				}else if(currNumOfClickObj > _allInstPlate.Count/2){
					for(int i = 0; i < residue; i++){
						currListPlate.Insert(0, _allInstPlate[(_allInstPlate.Count - currListPlate.Count)-1]);
					}
				}
			}


		}

		return currListPlate;
	}

	/// <summary>
	/// If the tapped plate is outside the run, the run is rebuilt around it. When the run's first
	/// plate sits lower, it takes countOfPlateOnSreen plates starting at the tap; when the run's
	/// last plate sits higher, it takes that many ending at the tap, inserted at the front to keep
	/// layout order.
	/// </summary>
	List<GameObject> SecondCheckCurrListPlate(List<GameObject> currListPlate, GameObject curClickObj, int currNumOfClickObj){
		bool isExistObj = false;

		for(int i = 0; i < currListPlate.Count; i++){
			isExistObj = ReferenceEquals(currListPlate[i], curClickObj);
			if(isExistObj){
				break;
			}
		}

		if(!isExistObj && currNumOfClickObj >= 0){
			if(currListPlate[0].transform.localPosition.y < curClickObj.transform.localPosition.y){
				currListPlate.Clear();
				for(int i = 0; i < countOfPlateOnSreen; i++){
					currListPlate.Add(_allInstPlate[currNumOfClickObj+i]);
				}
			}else if(currListPlate[currListPlate.Count - 1].transform.localPosition.y > curClickObj.transform.localPosition.y){
				currListPlate.Clear();
				for(int i = 0; i < countOfPlateOnSreen; i++){
					currListPlate.Insert(0, _allInstPlate[currNumOfClickObj-i]);
				}
			}
		}

		return currListPlate;
	}

	int NumClickObjInCurrListPlate(List<GameObject> currListPlate, GameObject clickObj){
		int num = -1;

		for(int i = 0; i < currListPlate.Count; i++){
			if(ReferenceEquals(currListPlate[i], clickObj)){
				num = i;
			}
		}
		return num;
	}



	/// <summary>
	/// Counts plates inside the stage borders with a 20-unit margin, activating each plate first.
	/// </summary>
	int CountOfObjectOnScreen(){
		int count = 0;
		foreach(var item in _allInstPlate){
			item.SetActive(true);

			Vector3[] corners = new Vector3[4];

			item.GetComponent<RectTransform>().GetWorldCorners(corners);

			if(corners[1].y < _stageSize.RightTopBorder.y + 20){
				if(corners[0].y > _stageSize.LeftBottomBorder.y - 20){
					count += 1;
				}
			}
		}
		return count;
	}

	#region веяния ADS и расстановка на позиции

	/// <summary>
	/// Trims posADS to the icon count: [1, 4, 7] with 2 icons becomes [1, 4], and with no icons
	/// every position goes. Fewer positions than icons are left unchanged.
	/// </summary>
	void CheckCountAds(List<MTK.Services.CrossPromotion.PromoIconCopy> iconCtrls){
		if(posADS.Count > iconCtrls.Count && iconCtrls.Count != 0){
			posADS.RemoveRange(iconCtrls.Count, posADS.Count - iconCtrls.Count);
		}else if(posADS.Count != iconCtrls.Count && iconCtrls.Count == 0){
			posADS.RemoveRange(iconCtrls.Count, posADS.Count - iconCtrls.Count);
		}
	}

	/// <summary>
	/// Drops positions below 0 or above positions + characters, removing the last icon for each one
	/// dropped. Passes repeat until nothing is removed, because removing inside the forward loop
	/// skips the next entry and shrinks the limit. Example: 10 characters and [2, 15] drops 15
	/// (limit 12), then keeps 2 (limit 11).
	/// </summary>
	void CheckPosAdsErrors(List<MTK.Services.CrossPromotion.PromoIconCopy> iconCtrls){
		int countItems = 0;
		int countBeforePass = -1;
		bool cycleControll = true;
		while(cycleControll){
			countItems = posADS.Count + _allCharacters.Count;
			countBeforePass = posADS.Count;
			for(int i = 0; i < posADS.Count; i++){
				if(posADS[i] > countItems || posADS[i] < 0){
					posADS.Remove(posADS[i]);
					iconCtrls.RemoveAt(iconCtrls.Count-1);
				}
			}
			if(countBeforePass == posADS.Count){
				cycleControll = false;
			}
		}
	}
	#endregion


	#endregion

	#region скрол и пргинация

	/// <summary>
	/// Makes the plate an anchor when its top has dropped to within 340 units (400 with
	/// SetPosIphoneX.Instance) above the mark _yStagePos, then moves the mark one stage height
	/// below that top. Example: bottom -500, height 1000: a top at -200 passes (limit -160), and
	/// the next anchor needs a top at or below -860.
	/// </summary>
	void DefineAnchorObj(GameObject plate){
		int height = 0;
		Vector3[] corners = new Vector3[4];
		plate.GetComponent<RectTransform>().GetWorldCorners(corners);

		if(SetPosIphoneX.Instance){
			height = -400;
		}else{
			height = -340;
		}

		if(_yStagePos - corners[1].y >= height){
			_yStagePos = corners[1].y - _stageSize.Height;
			_anchorObjects.Add(plate);
		}

	}

	/// <summary>
	/// Rebuilds only when promo icons were placed. Order matters: MoveCharacter gathers the freed
	/// plates at the end before DeleteEmptyPlate removes them, and anchors and buttons are cleared
	/// afterwards.
	/// </summary>
	private void OnAppLanguageChanged(LanguageChangedEventArgs args) {
		GlobalSingletonBehaviour<MTK.Services.CrossPromotion.CrossManager>.instance.RemoveAllActiveIcons();
		GlobalSingletonBehaviour<MTK.Services.CrossPromotion.CrossManager>.instance.ChangedLanguage();

		if(_allInstPlateWithCrossPromo.Count > 0){
			RemoveCrossItem();
			RemoveNewAppPromo();
			MoveCharacter();
			DeleteEmptyPlate();
			UpdatePaginationPanel();

			// The 0.1 s wait lets the buttons destroyed in UpdatePaginationPanel disappear
			// (Destroy completes at end of frame) before InitPagination reads the container's
			// children.
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.1f, () => {
				InitPagination();
				TakeAnimObj();
			}));
		}
    }

	void RemoveCrossItem(){
		for(int i = 0; i < _allInstPlateWithCrossPromo.Count; i++){
			_allInstPlateWithCrossPromo[i].GetComponentInChildren<MTK.Services.CrossPromotion.PromoIconCopy>().DestroyThisCopy();
		}
	}

	/// <summary>
	/// Relies on the badge being child 2 of the plate's first child, under which SetNewAppPromo
	/// parents it.
	/// </summary>
	void RemoveNewAppPromo(){
		for(int i = 0; i < _allInstPlateWithCrossPromo.Count; i++){
			Destroy(_allInstPlateWithCrossPromo[i].transform.GetChild(0).GetChild(2).gameObject);
		}
	}

	/// <summary>
	/// Returns 0, not -1, when no empty plate is found.
	/// </summary>
	int SearchEmptyPlate(int index){
		int numEmptyPlate = 0;

		for(int i = index; i < _allInstPlate.Count; i++){
			if(!_allInstPlate[i].GetComponentInChildren<GalleryItemController>()){
				numEmptyPlate = i;
				break;
			}
		}

		return numEmptyPlate;
	}

	/// <summary>
	/// Returns -1 when no later plate holds a character, which ends MoveCharacter's loop.
	/// </summary>
	int SearchPersForMove(int index){
		int persNum = -1;
		
		for(int i = index; i < _allInstPlate.Count; i++){
			if(_allInstPlate[i].GetComponentInChildren<GalleryItemController>()){
				persNum = i;

				break;
			}
		}

		return persNum;
	}

	/// <summary>
	/// _allCharacterName is filled in _characterIndex order, so the index found also indexes
	/// _allCharacters.
	/// </summary>
	int SearchNumOrigPers(string name){
		int num = -1;

		for(int i = 0; i < _allCharacterName.Count; i++){
			if(_allCharacterName[i] == name){
				num = i;
			}
		}
		return num;
	}

	/// <summary>
	/// Moves the first character after the first empty plate into that plate, repeatedly, so
	/// characters close up and the empty plates collect at the end. Example: [C, P, C, C] becomes
	/// [C, C, C, empty] after two moves.
	/// </summary>
	void MoveCharacter(){
		GameObject tmpGo = null;
		int numPlateForPers = 0;
		int numPlateForMovePlate = 0;
		int numOrignalPers = -1;

		while(numPlateForPers != -1){

			numPlateForMovePlate = SearchEmptyPlate(numPlateForMovePlate);
			numPlateForPers = SearchPersForMove(numPlateForMovePlate);

			if(numPlateForPers != -1){

				tmpGo = _allInstPlate[numPlateForPers].GetComponentInChildren<GalleryItemController>().gameObject;
				tmpGo.transform.SetParent(_allInstPlate[numPlateForMovePlate].transform.GetChild(0));

				SetLocPosChar(_allInstPlate[numPlateForMovePlate].name, tmpGo.GetComponentInChildren<GalleryItemController>());

				//передвинуть лок если есть
				MoveLocks(_allInstPlate[numPlateForPers], _allInstPlate[numPlateForMovePlate]);

				// Text before any '(' is matched against the stored names so the plate controller
				// points at the right template.
				numOrignalPers = SearchNumOrigPers(tmpGo.name.Split('(')[0]);

				_allInstPlate[numPlateForMovePlate].GetComponentInChildren<GalleryPlateController>().CharacterOriginal = _allCharacters[numOrignalPers].gameObject;
				_allInstPlate[numPlateForMovePlate].GetComponentInChildren<GalleryPlateController>().CharacterClone = tmpGo;
			}


		}
		_wasDeleteCrossPromo = true;
	}

	/// <summary>
	/// Moves a lock under the new plate's IN_Body at the same local offset SetCharacters uses and
	/// recolours it with the new plate's body colour.
	/// </summary>
	void MoveLocks(GameObject oldPlate, GameObject newPlate){
		if(oldPlate.GetComponentInChildren<IAPUILinkedLock>() != null){
			GameObject tmpGo = oldPlate.GetComponentInChildren<IAPUILinkedLock>().gameObject;
			tmpGo.transform.parent = newPlate.gameObject
				.FindChild("Unit").FindChild("Body").FindChild("IN_Body").transform;

			tmpGo.gameObject.transform.position = newPlate.gameObject.transform.position;
			tmpGo.transform.localPosition = new Vector3(150,-285,-460);

			SetVertexColor tmpSVC = newPlate.FindChild("Unit").FindChild("Body").transform.Find("Body").gameObject.GetComponent<SetVertexColor>();
			tmpGo.GetComponentInChildren<SetVertexColor>().color = new Color(255, 255, 255);
			tmpGo.GetComponentInChildren<SetVertexColor>().color = tmpSVC.color;
		}
	}

	/// <summary>
	/// Keeps only firstCircle as an anchor and reruns DefineAnchorObj over the current plates. It
	/// then destroys every pagination button after the first and trims _instPagBtn to match.
	/// </summary>
	void UpdatePaginationPanel(){
		_anchorObjects.RemoveRange(1, _anchorObjects.Count - 1);
		_yStagePos = _stageSize.LeftBottomBorder.y;

		for(int i = 1; i < _allInstPlate.Count; i++){
			DefineAnchorObj(_allInstPlate[i]);
        }

		for(int i = 1; i < paginationContainer.transform.childCount; i++){
			Destroy(paginationContainer.transform.GetChild(i).gameObject);
		}
		_instPagBtn.RemoveRange(1 , paginationContainer.transform.childCount-1);
	}

	/// <summary>
	/// Destroys each plate without a character and removes its 59 % height share; the content ends
	/// 100 units shorter. The range removed from _allInstPlate starts at the first empty plate and
	/// spans one entry per promo plate.
	/// </summary>
	void DeleteEmptyPlate(){
		int indexFirstEmptyPlate = -1;
		for (int i = 0; i < _allInstPlate.Count; i++)
		{
			if (!_allInstPlate[i].GetComponentInChildren<GalleryItemController>())
			{
				indexFirstEmptyPlate = indexFirstEmptyPlate >= 0 ? indexFirstEmptyPlate : i;
				_scrollViewContentHeight -= _allInstPlate[i].GetComponent<RectTransform>().rect.height * 0.59f;
				Destroy(_allInstPlate[i]);
			}
		}

		scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollViewContent.GetComponent<RectTransform>().sizeDelta.x, _scrollViewContentHeight - 100);
		_allInstPlate.RemoveRange(indexFirstEmptyPlate, _allInstPlateWithCrossPromo.Count);
		_allInstPlateWithCrossPromo.Clear();
	}

	/// <summary>
	/// If icons remain, sets asyncTouch on and asyncFrameRunTouch to 0 for the next icon. It is
	/// then parented under IN_Body at (0, 30, -10) with scale 0.65, and its gallery entry and badge
	/// are added.
	/// </summary>
	void SetCrossPromotion(string plateName, GameObject plate, List<MTK.Services.CrossPromotion.PromoIconCopy> icons) {
		if(_numIcon < icons.Count){
			icons[_numIcon].GetComponentInChildren<MTK.Services.CrossPromotion.OpenUIViewPromo>().widgetSettings.asyncTouch = true;
			icons[_numIcon].GetComponentInChildren<MTK.Services.CrossPromotion.OpenUIViewPromo>().widgetSettings.asyncFrameRunTouch = 0;

			icons[_numIcon].SetParent(
				plate.FindChild("Unit").FindChild("Body").FindChild("IN_Body").transform,
				new Vector3(0, 30, -10), new Vector3(1f, 1f, 1f));

			_allInstPlateWithCrossPromo.Add(plate);

			icons[_numIcon].SetScale(new Vector3(0.65f, 0.65f, 1f), true);

			currGallery.Add(plateName, icons[_numIcon].name);
            SetNewAppPromo(plate);
			_numIcon++;
		}
	}

    /// <summary>
    /// Scale and offset follow letters in the plate name, checked S, M, then B, so the last match
    /// wins. With no letter the badge keeps scale 0.5; a name with only M gets 0.92 at y -210.
    /// </summary>
    void SetNewAppPromo(GameObject plate){
        GameObject tmpGo = Instantiate(newAppPromo);
        tmpGo.transform.SetParent(plate.transform.GetChild(0));
        tmpGo.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

        if(plate.name.Contains("S")){
            tmpGo.transform.localScale = new Vector3(0.84f, 0.84f, 1f);
            tmpGo.transform.localPosition = new Vector3(0, -195, -100);
        }
        if(plate.name.Contains("M")){
            tmpGo.transform.localScale = new Vector3(0.92f, 0.92f, 1f);
            tmpGo.transform.localPosition = new Vector3(0, -210, -100);
        }
        if(plate.name.Contains("B")){
            tmpGo.transform.localScale = new Vector3(1f, 1f, 1f);
            tmpGo.transform.localPosition = new Vector3(0, -232, -100);
        }
    }

    /// <summary>
    /// Once every character is placed, the plate stays empty. The clone keeps the template name and
    /// is registered with the plate controller. Its animations go to Caltavel_StartScrn at the
    /// character index.
    /// </summary>
    void SetCharacters(string plateName, GameObject plate) {
		if(_characterIndex >= _allCharacters.Count){
			return;
		}

		GalleryItemController character = Instantiate(_allCharacters[_characterIndex]);
		character.name = _allCharacters[_characterIndex].name;
		character.transform.localScale = new Vector3(1f,1f,1f);
		_allCharacterName.Add(_allCharacters[_characterIndex].name);

		character.gameObject.SetActive(true);

		_allInstPlateWithCharacter.Add(plate);

		GalleryPlateController plateCtrl = plate.GetComponent<GalleryPlateController>();
		plateCtrl.CharacterOriginal = _allCharacters[_characterIndex].gameObject;
		plateCtrl.CharacterClone = character.gameObject;

		Caltavel_StartScrn.Instance.SetPersesAnim(character.objectForPlay.GetComponent<Animation>(), _characterIndex);
		Caltavel_StartScrn.Instance.SetFrameAnim(plateCtrl.playGameObj.FindChild("Body").GetComponent<Animation>(), _characterIndex);

		GameObject currLock = null;

		// The lock gets its own copy of the border mesh and the name the reveal callbacks search
		// for, and it is tinted with the plate body's colour.
		if(_countBack == 0){
			currLock = Instantiate(origLock);
			currLock.FindChild("lock_border").GetComponent<MeshFilter>().mesh =
				Instantiate(origLock.FindChild("lock_border").GetComponent<MeshFilter>().mesh);		

			currLock.name = "_lock";
			currLock.gameObject.SetActive(true);
			SetVertexColor sVC = plate.FindChild("Unit").FindChild("Body").transform.Find("Body").gameObject.GetComponent<SetVertexColor>();
			currLock.GetComponentInChildren<SetVertexColor>().color = new Color(255, 255, 255);
			currLock.GetComponentInChildren<SetVertexColor>().color = sVC.color;

		}else {
			_countBack--;
		}

		_characterIndex++;

		currGallery.Add(plateName, character.name);

		// Parenting and sizing are deferred by a 0.001 s wait. The lock lands under IN_Body at
		// local (150, -285, -460).
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.001f, () => {

			character.gameObject.transform.parent = plate.gameObject.FindChild("Unit").transform;

            if(currLock != null){
                currLock.gameObject.transform.parent =
                    plate.gameObject.FindChild("Unit").FindChild("Body").FindChild("IN_Body").transform;

				currLock.gameObject.transform.position = plate.gameObject.transform.position;
				currLock.transform.localPosition = new Vector3(150,-285,-460);
			}

			SetLocPosChar(plateName, character);
		}));
	}

	/// <summary>
	/// Calls SetS, SetM or SetB for each letter present, in that order, so a name containing
	/// several letters runs several of them.
	/// </summary>
	void SetLocPosChar(string plateName, GalleryItemController character){
		if(plateName.Contains("S")) {
			character.GetComponent<GalleryItemController>().SetS();
		}

		if(plateName.Contains("M")) {
			character.GetComponent<GalleryItemController>().SetM();
		}

		if(plateName.Contains("B")) {
			character.GetComponent<GalleryItemController>().SetB();
		}
	}

	/// <summary>
	/// Variant that also makes a rendered copy through renderBaseObject and moves everything to
	/// layer 5, Unity's default UI layer. Only on "PS_0" is the clone shown and the copy hidden.
	/// Locks sit under the plate root at (50, -250, -450), and no gallery entry or name is
	/// recorded.
	/// </summary>
	void SetRendererCharacters(string plateName, GameObject plate) {
		if(_characterIndex >= _allCharacters.Count){
			return;
		}

		GalleryItemController character = Instantiate(_allCharacters[_characterIndex]);
		GameObject rCharacter = renderBaseObject.StartRendering(_allCharacters[_characterIndex]);
		character.name = _allCharacters[_characterIndex].name;
		character.transform.localScale = new Vector3(1f,1f,1f);

		Transform[] ts = character.GetComponentsInChildren<Transform>(true);             // get all childs of parent.

		foreach(Transform t in ts){
			t.gameObject.layer = 5;
			rCharacter.layer = 5;
		}

		if(plateName == "PS_0"){
			character.gameObject.SetActive(true);
		}

		_allInstPlateWithCharacter.Add(plate);

		GalleryPlateController plateCtrl = plate.GetComponent<GalleryPlateController>();
		plateCtrl.CharacterOriginal = _allCharacters[_characterIndex].gameObject;
		plateCtrl.CharacterClone = character.gameObject;

		_characterIndex++;

		GameObject currLock = null;

		if(_countBack == 0){
			currLock = Instantiate(origLock);
			currLock.name = "_lock";
			currLock.gameObject.SetActive(true);
			SetVertexColor sVC = plate.FindChild("Unit").FindChild("Body").transform.Find("Body").gameObject.GetComponent<SetVertexColor>();
			currLock.GetComponentInChildren<SetVertexColor>().color = sVC.color;

		}else {
			_countBack--;
		}

		StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.001f, () => {

			character.gameObject.transform.parent = plate.gameObject.FindChild("Unit").transform;
			rCharacter.transform.parent = plate.gameObject.FindChild("Unit").transform;

			if(currLock != null){
				currLock.gameObject.transform.parent = plate.gameObject.transform;
				currLock.gameObject.transform.position = plate.gameObject.transform.position;
				currLock.transform.localPosition = new Vector3(50,-250,-450);
			}

			if(plateName.Contains("S")) {
				character.GetComponent<GalleryItemController>().SetS();
			}

			if(plateName.Contains("M")) {
				character.GetComponent<GalleryItemController>().SetM();
			}

			if(plateName.Contains("B")) {
				character.GetComponent<GalleryItemController>().SetB();
			}

			rCharacter.transform.localPosition = new Vector3(character.transform.localPosition.x, 0, character.transform.localPosition.z);
			rCharacter.transform.localScale = character.transform.localScale;

			if(plateName == "PS_0"){
				rCharacter.SetActive(false);
			}
		}));

	}

	/// <summary>
	/// Makes one button per full viewport of content: 5400 / 1600 floors to 3, using
	/// paginationBtns[0..2], so that list needs enough templates. The container's y becomes the
	/// average of its y and the buttons' total height.
	/// </summary>
	void InitPagination() {
		float tmpHeight = _scrollViewContentHeight;
		float countPnl;
		RectTransform tmpRp = base.transform.parent.gameObject.GetComponent<RectTransform>();

		countPnl = tmpHeight / tmpRp.rect.height;
		countPnl = Mathf.Floor( countPnl );
		float nextPos = 0;

		for(int i = 0; i < countPnl; i++){
				GameObject intbtn = Instantiate(paginationBtns[i]);
				intbtn.name = paginationBtns[i].name;
				intbtn.transform.parent = paginationContainer.transform;
				intbtn.transform.localScale = paginationBtns[i].transform.localScale;
				intbtn.transform.localPosition = new Vector3(-68.5f, paginationBtns[i].transform.localPosition.y, paginationBtns[i].transform.localPosition.z + i);
				nextPos += (intbtn.GetComponent<RectTransform>().rect.height);
		}
		paginationContainer.transform.localPosition = new Vector3(paginationContainer.transform.localPosition.x, (paginationContainer.transform.localPosition.y + nextPos)/2);

        paginationContainer.GetComponentsInChildren(_instPagBtn);

		// When button and anchor counts differ, the last plate becomes an extra anchor.
		if(paginationContainer.transform.childCount != _anchorObjects.Count){
			_anchorObjects.Add(_allInstPlate[_allInstPlate.Count-1].gameObject);
		}

		_currentPagBtn = _instPagBtn[0];
		_currentPagBtn.SetBtnState(true);
	}

	/// <summary>
	/// Highlights button i for each anchor before the last whose bottom is between world y 0 and
	/// half the stage height, with later matches overriding earlier ones. When the next anchor is
	/// the final one, the last button wins instead once that anchor's bottom is above the stage
	/// bottom.
	/// </summary>
	void UpdatePaginationBtn(){
	    for(int i = 0; i < _anchorObjects.Count-1; i++){
				Vector3[] cornersObj = new Vector3[4];
				_anchorObjects[i].GetComponent<RectTransform>().GetWorldCorners(cornersObj);

	            if(cornersObj[0].y <= _stageSize.Height/2 && cornersObj[0].y >= 0){
                    if(i+1 == _anchorObjects.Count-1){
                        Vector3[] cornersSecObj = new Vector3[4];
                        _anchorObjects[i+1].GetComponent<RectTransform>().GetWorldCorners(cornersSecObj);

                        if(cornersSecObj[0].y > _stageSize.LeftBottomBorder.y){
                            _currentPagBtn.SetBtnState(false);
                            _currentPagBtn = _instPagBtn[_instPagBtn.Count-1];
                            _currentPagBtn.SetBtnState(true);
                        }else{
                            _currentPagBtn.SetBtnState(false);
                            _currentPagBtn = _instPagBtn[i];
                            _currentPagBtn.SetBtnState(true);
                        }

                    }else{
                        _currentPagBtn.SetBtnState(false);
                        _currentPagBtn = _instPagBtn[i];
                        _currentPagBtn.SetBtnState(true);
                    }
    			}
			}
		
	}

	public void OnScrollValueChange() {
		TakeAnimObj();
		UpdatePaginationBtn();
	}

	/// <summary>
	/// Each link stores its successor in _workingAnimCor before starting it, so this stops the
	/// newest one.
	/// </summary>
	public void StopGalleryCoroutine() {
		StopCoroutine(_workingAnimCor);
	}

	/// <summary>
	/// The only starter of the chain in this class; TakeAnimObj stops it without restarting it.
	/// </summary>
	public void StartGalleryCoroutine() {
		_workingAnimCor = StarRandAnimation();
		StartCoroutine(_workingAnimCor);
	}

	/// <summary>
	/// Each link waits, animates a random visible character, then starts the next link. The chain
	/// ends when no character is visible or the pick has no objectForPlay.
	/// </summary>
	IEnumerator StarRandAnimation() {

		yield return new WaitForSeconds(delayBeforePlay + 3);

		if(_goForRandAnim.Count == 0){
			yield break;
		}

		// Integer Random.Range excludes the upper bound, so every visible character can be chosen.
		int rIndex = UnityEngine.Random.Range(0, _goForRandAnim.Count);

		if(!_goForRandAnim[rIndex].objectForPlay){
			yield break;
		}

		// The character sits two levels below its GalleryPlateController, so bubbles are reset on
		// that plate first.
		_goForRandAnim[rIndex]
			.gameObject.transform
				.parent.gameObject.transform
					.parent.GetComponent<GalleryPlateController>().SampleAnimation("anim-Bubbles");

		Anim.PlayWithSound(_goForRandAnim[rIndex].objectForPlay, _goForRandAnim[rIndex].animationInGallery.name, 1, false, WrapMode.Default, 1, null, true);
		AnimBasic tmpAnim = Anim.PlayWithSound(_goForRandAnim[rIndex].gameObject.transform.parent.gameObject, "anim-Unit", 1, false, WrapMode.Default, 1, null, true);

		// When the unit animation ends, the bubbles are reset and restarted on the same character,
		// even if the visible list has been rebuilt meanwhile.
		GalleryItemController animItem = _goForRandAnim[rIndex];
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(tmpAnim.length, () => {
			animItem
				.gameObject.transform
					.parent.gameObject.transform
						.parent.GetComponent<GalleryPlateController>().SampleAnimation("anim-Bubbles");

			animItem
				.gameObject.transform
					.parent.gameObject.transform
						.parent.GetComponent<GalleryPlateController>().PlayBubbles();
		}));

		_workingAnimCor = StarRandAnimation();
		StartCoroutine(_workingAnimCor);
	}

	/// <summary>
	/// Stops the random chain, then collects characters on plates whose top is below stage top + 20
	/// and bottom above stage bottom - 60, along with their animations.
	/// </summary>
	void TakeAnimObj(){
		if(_workingAnimCor != null){
			StopCoroutine(_workingAnimCor);
		}

		List<Animation> tempPersesAnim = new List<Animation>();
	    List<Animation> tempFramesAnim = new List<Animation>();
	    List<GalleryItemController> tempGoForRandAnim = new List<GalleryItemController>();

		List<GameObject> tmpListPlates = new List<GameObject>();

		if(!_wasDeleteCrossPromo){
			tmpListPlates = _allInstPlateWithCharacter;
		}else{
			tmpListPlates = _allInstPlate;
		}


		foreach(var plateObj in tmpListPlates){
			plateObj.SetActive(true);

			Vector3[] corner = new Vector3[4];
			plateObj.GetComponent<RectTransform>().GetWorldCorners(corner);

			if(corner[1].y < _stageSize.RightTopBorder.y + 20){
				if(corner[0].y > _stageSize.LeftBottomBorder.y - 60){
					GalleryPlateController tmpGalPlateCtrl = plateObj.GetComponent<GalleryPlateController>();
					GalleryItemController tmpCharacter = null;

					if(!_wasDeleteCrossPromo){
						tmpCharacter = tmpGalPlateCtrl.CharacterClone.GetComponent<GalleryItemController>();
					}else{
						tmpCharacter = tmpGalPlateCtrl.GetComponentInChildren<GalleryItemController>();
					}

					if(tmpGalPlateCtrl){
						tempGoForRandAnim.Add(tmpCharacter);
					}

					if(plateObj.GetComponentInChildren<GalleryItemController>()){
						tempPersesAnim.Add(tmpCharacter.objectForPlay.GetComponent<Animation>());
						tempFramesAnim.Add(plateObj.FindChild("Body").GetComponent<Animation>());
					}
				}
			}
		}

		// Lists are replaced only when at least one visible plate had a character, so an empty
		// screen keeps the previous selection.
		if(tempPersesAnim.Count > 0){
			_goForRandAnim.Clear();
			Caltavel_StartScrn.Instance.randPersesAnim.Clear();
			Caltavel_StartScrn.Instance.randFramesAnim.Clear();

			_goForRandAnim = tempGoForRandAnim;
			Caltavel_StartScrn.Instance.randPersesAnim = tempPersesAnim;
			Caltavel_StartScrn.Instance.randFramesAnim = tempFramesAnim;
		}

		Caltavel_StartScrn.Instance.countPerses = _goForRandAnim.Count;
		rndm = new RandomNotRepeat(0, _goForRandAnim.Count-1);
	}
	#endregion



	/// <summary>
	/// Listeners are removed only for event names still present in Messenger's table.
	/// </summary>
	void OnDestroy() {
        if(Messenger.eventTable.ContainsKey("MageAppUIViewEvent.BeforeCreateUIView")) Messenger.RemoveListener<MageAppUIViewMode>("MageAppUIViewEvent.BeforeCreateUIView",BeforeCreateUIView);
		if(Messenger.eventTable.ContainsKey("MageAppUIViewEvent.AfterCloseUIView")) Messenger.RemoveListener<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", AfterCloseUIView);
		GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged -= OnAppLanguageChanged;
	}
}
