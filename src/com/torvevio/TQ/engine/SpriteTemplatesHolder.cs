/*
 * Loads and caches sprite templates, keyed by board field type, by ground type and by string id,
 * and hands them out through one shared instance. Construction fills the 3D tables first. In that
 * step the screen height picks the density folder kept in basePath, and the 2D and string-keyed
 * tables then reuse it, so the order of the Init calls matters. The floor and container templates
 * loaded along the way overwrite the static cell sizes that ActualBitmapWidth, ActualBitmapHeight
 * and ActualMovePoint report. After that, the _mode3D flag decides which field tables and sizes
 * every lookup reads.
 */
using UnityEngine;
using System.Collections.Generic;

using Exception = System.Exception;
using StringBuilder = System.Text.StringBuilder;
using Sprite = com.torvevio.gameUtils.Sprite;

using com.torvevio.gameUtils;

namespace com.torvevio.TQ.engine
{

public class SpriteTemplatesHolder {
	/// <summary>
	/// Folder prefixes put in front of resource names. XHDPI is the starting folder, which Init3D
	/// may replace with MDPI or HDPI. NODPI is used for images that load from one folder whatever
	/// the screen size.
	/// </summary>
	private const string BASE_XHDPI = "drawable-xhdpi/";
	private const string BASE_HDPI = "drawable-hdpi/";
	private const string BASE_MDPI = "drawable-mdpi/";
	private const string BASE_LDPI = "drawable-ldpi/";
	private const string BASE_NODPI = "nodpi/";

	/// <summary>
	/// The single shared instance. getObj creates it lazily, and nothing in this class resets it.
	/// </summary>
	private static SpriteTemplatesHolder _theObj = null;
	
	/// <summary>
	/// The 2D tables get the same FieldType and FieldGroundType keys as the 3D tables, so flipping
	/// the mode never turns a working lookup into a missing key.
	/// </summary>
	private Dictionary<Field.FieldType, SpriteTemplate> _fieldTypeSpriteTemplates2D = new Dictionary<Field.FieldType, SpriteTemplate>();
	private Dictionary<Field.FieldGroundType, SpriteTemplate> _fieldGroundTypeSpriteTemplates2D = new Dictionary<Field.FieldGroundType, SpriteTemplate>();
	
	/// <summary>
	/// The 3D tables, filled by Init3D from resources named without the "2d" suffix.
	/// </summary>
	private Dictionary<Field.FieldType, SpriteTemplate> _fieldTypeSpriteTemplates3D = new Dictionary<Field.FieldType, SpriteTemplate>();
	private Dictionary<Field.FieldGroundType, SpriteTemplate> _fieldGroundTypeSpriteTemplates3D = new Dictionary<Field.FieldGroundType, SpriteTemplate>();
	
	/// <summary>
	/// Templates that are not tied to a board cell, such as editor, robot animation, frame and menu
	/// images, looked up by the literal string used as the key.
	/// </summary>
	private Dictionary<string, SpriteTemplate> _otherSpriteTemplates = new Dictionary<string, SpriteTemplate>();
	
	/// <summary>
	/// Kept so that every SpriteTemplate built during construction receives the same resources
	/// object.
	/// </summary>
	private Resources _res;
	/// <summary>
	/// When true, the 3D tables and sizes are used. The constructor leaves it true, and Set2d3dMode
	/// can change it at any later time.
	/// </summary>
	private bool _mode3D;
	private MonoBehaviour _activity;
	
	/// <summary>
	/// basePath must be set before Init3D, because Init3D loads the first floor from XHDPI and only
	/// then narrows basePath by screen height. Init2D and InitOther run afterwards so they pick up
	/// the narrowed folder.
	/// </summary>
	private SpriteTemplatesHolder(Resources res, MonoBehaviour act) {
		basePath = BASE_XHDPI;
		_res = res;
		_activity = act;
		_mode3D = true;
		
		Init3D();
		
		// The flag is false only around Init2D and is restored before InitOther, so the holder is
		// in 3D mode when construction ends.
		_mode3D = false;
		
		Init2D();
		
		_mode3D = true;
		
		InitOther();
	}
	
	/// <summary>
	/// Static default 3D cell size. Init3D replaces it with the floor sprite's measured size, so
	/// these numbers apply only until the first instance is built.
	/// </summary>
	private static int BITMAP_WIDTH = 144;
	private static int BITMAP_HEIGHT = 214;
	
	/// <summary>
	/// Static default 2D cell size, replaced at the end of Init2D by the size of the Kontener1 2D
	/// template.
	/// </summary>
	private static int BITMAP_WIDTH_2D = 58;
	private static int BITMAP_HEIGHT_2D = 58;
	
	/// <summary>
	/// Vertical offset in 3D mode. Init3D recomputes it as a quarter of the floor height; for
	/// example, a height of 214 gives (int)53.5, which is 53.
	/// </summary>
	private static int MOVE_POINT_3D = 104;
	
	/// <summary>
	/// Only the first call's res and act are stored. Later calls return the existing instance and
	/// ignore their arguments.
	/// </summary>
	public static SpriteTemplatesHolder getObj(Resources res, MonoBehaviour act) {
		if(_theObj == null) {
			_theObj = new SpriteTemplatesHolder(res, act);
		}
		return _theObj;
	}
	
	/// <summary>
	/// Only flips the flag. The tables are already filled, so switching is immediate and loads
	/// nothing.
	/// </summary>
	public virtual void Set2d3dMode(bool mode3D) {
		_mode3D = mode3D;
	}
	public virtual bool Get2d3dMode() {
		return _mode3D;
	}
	/// <summary>
	/// Returns the cell width for the current mode, read from the static fields at call time, so
	/// the value changes as soon as Set2d3dMode flips the flag.
	/// </summary>
	public virtual int ActualBitmapWidth {
		get {
			if(_mode3D) {
				return BITMAP_WIDTH;
			} else {
				return BITMAP_WIDTH_2D;
			}
		}
	}
	public virtual int ActualBitmapHeight {
		get {
			if(_mode3D) {
				return BITMAP_HEIGHT;
			} else {
				return BITMAP_HEIGHT_2D;
			}
		}
	}
	/// <summary>
	/// 2D mode has no vertical offset, so callers get 0 there.
	/// </summary>
	public virtual int ActualMovePoint {
		get {
			if(_mode3D) {
				return MOVE_POINT_3D;
			} else {
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Fills the 2D tables from resources ending in "2d" under the basePath that Init3D chose.
	/// Several types share one resource name, for example Bomba and ZapalonaBomba. Each still gets
	/// its own SpriteTemplate object, so the AnimationDelay set below on ZapalonaBomba leaves Bomba
	/// unchanged.
	/// </summary>
	private void Init2D() {
		_fieldTypeSpriteTemplates2D[Field.FieldType.Bomba] = new SpriteTemplate(_res, basePath + "grazapalonabomba2d", 6);
		_fieldTypeSpriteTemplates2D[Field.FieldType.BonusMoneta] = new SpriteTemplate(_res, basePath + "gramoneta2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.BonusOgien] = new SpriteTemplate(_res, basePath + "grakulaognista2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.BonusSave] = new SpriteTemplate(_res, basePath + "grabonussave2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.BonusLoad] = new SpriteTemplate(_res, basePath + "grabonusload2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.BonusZegar] = new SpriteTemplate(_res, basePath + "grazegar2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.BonusZnikacz] = new SpriteTemplate(_res, basePath + "gradynamite2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.CofnRuch] = new SpriteTemplate(_res, basePath + "gracofacz2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Drzwi] = new SpriteTemplate(_res, basePath + "gradrzwi2d", 2);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Exit] = new SpriteTemplate(_res, basePath + "graexit2d", 2);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Klucz] = new SpriteTemplate(_res, basePath + "graklucz2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Puste] = new SpriteTemplate(_res, basePath + "grapuste2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Robot] = new SpriteTemplate(_res, basePath + "grarobot2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.RuchomyOgien] = new SpriteTemplate(_res, basePath + "grakulaognista2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Skrzynia1] = new SpriteTemplate(_res, basePath + "graskrzynia12d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Skrzynia2] = new SpriteTemplate(_res, basePath + "graskrzynia22d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Skrzynia3] = new SpriteTemplate(_res, basePath + "graskrzynia32d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Skrzynia4] = new SpriteTemplate(_res, basePath + "graskrzynia42d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.SrodekWybuchu] = new SpriteTemplate(_res, basePath + "grawybuch2d", 11);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Wybuch] = new SpriteTemplate(_res, basePath + "grawybuch2d", 11);
		_fieldTypeSpriteTemplates2D[Field.FieldType.ZapalonaBomba] = new SpriteTemplate(_res, basePath + "grazapalonabomba2d", 6);
		_fieldTypeSpriteTemplates2D[Field.FieldType.NoField] = new SpriteTemplate(_res, basePath + "grapuste2d", 1);
		
		_fieldGroundTypeSpriteTemplates2D[Field.FieldGroundType.NoField] = new SpriteTemplate(_res, basePath + "grapuste2d", 1);
		
		// Kept in a local because its measured size becomes the 2D cell size at the end of this
		// method.
		var cont1 = new SpriteTemplate(_res, basePath + "grakontener12d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener1] = cont1;
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener2] = new SpriteTemplate(_res, basePath + "grakontener22d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener3] = new SpriteTemplate(_res, basePath + "grakontener32d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener4] = new SpriteTemplate(_res, basePath + "grakontener42d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener5] = new SpriteTemplate(_res, basePath + "grakontener52d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener6] = new SpriteTemplate(_res, basePath + "grakontener62d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener7] = new SpriteTemplate(_res, basePath + "grakontener72d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener8] = new SpriteTemplate(_res, basePath + "grakontener82d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener9] = new SpriteTemplate(_res, basePath + "grakontener92d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Kontener10] = new SpriteTemplate(_res, basePath + "grakontener102d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Mur1] = new SpriteTemplate(_res, basePath + "gramur12d", 6);
		_fieldTypeSpriteTemplates2D[Field.FieldType.Mur2] = new SpriteTemplate(_res, basePath + "gramur22d", 5);
		_fieldTypeSpriteTemplates2D[Field.FieldType.NiszczonePudlo] = new SpriteTemplate(_res, basePath + "grapuste2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.KontenerWildcard] = new SpriteTemplate(_res, basePath + "grakontenerwildcard2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.LaserLD] = new SpriteTemplate(_res, basePath + "gralaserpg2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.LaserLG] = new SpriteTemplate(_res, basePath + "gralaserpd2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.LaserPD] = new SpriteTemplate(_res, basePath + "gralaserlg2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.LaserPG] = new SpriteTemplate(_res, basePath + "gralaserld2d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.LaserButton] = new SpriteTemplate(_res, basePath + "gralaserbutton2d", 2);
		_fieldTypeSpriteTemplates2D[Field.FieldType.TeleportIn] = new SpriteTemplate(_res, basePath + "grateleportin2d", 10);
		_fieldTypeSpriteTemplates2D[Field.FieldType.TeleportOut] = new SpriteTemplate(_res, basePath + "grateleportout2d", 10);
		_fieldTypeSpriteTemplates2D[Field.FieldType.StrzalLasera1] = new SpriteTemplate(_res, basePath + "grastrzallaser12d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.StrzalLasera2] = new SpriteTemplate(_res, basePath + "grastrzallaser22d", 1);
		_fieldTypeSpriteTemplates2D[Field.FieldType.ZapalonyDynamit] = new SpriteTemplate(_res, basePath + "gradynamite2d", 1);
		_fieldGroundTypeSpriteTemplates2D[Field.FieldGroundType.Kladka] = new SpriteTemplate(_res, basePath + "grakladka2d", 1);
		_fieldGroundTypeSpriteTemplates2D[Field.FieldGroundType.Lawa] = new SpriteTemplate(_res, basePath + "gralawa2d", 1);
		_fieldGroundTypeSpriteTemplates2D[Field.FieldGroundType.Puste] = new SpriteTemplate(_res, basePath + "grapodloga2d", 1);
		_fieldGroundTypeSpriteTemplates2D[Field.FieldGroundType.Woda] = new SpriteTemplate(_res, basePath + "grawoda2d", 1);
		
		// The delays are set on the objects already stored in the table, so they must come after
		// the assignments above. Replacing an entry later would drop its delay.
		_fieldTypeSpriteTemplates2D[Field.FieldType.ZapalonaBomba].AnimationDelay = 200;
		_fieldTypeSpriteTemplates2D[Field.FieldType.Wybuch].AnimationDelay = 90;
		_fieldTypeSpriteTemplates2D[Field.FieldType.SrodekWybuchu].AnimationDelay = 90;
		_fieldTypeSpriteTemplates2D[Field.FieldType.LaserButton].AnimationDelay = 300;
		
		// Writes the static 2D size fields that ActualBitmapWidth and ActualBitmapHeight return in
		// 2D mode, so every 2D cell is measured by this one container image.
		BITMAP_WIDTH_2D = cont1.Width;
		BITMAP_HEIGHT_2D = cont1.Height;
	}
	
	/// <summary>
	/// Density folder prefix. The constructor starts it at XHDPI, Init3D may narrow it, and Init2D,
	/// InitOther and GetTemplateByNameID reuse it.
	/// </summary>
	private string basePath;
		
	/// <summary>
	/// Builds the 3D tables and decides basePath. The floor is loaded twice: first from XHDPI to
	/// set the default sizes, then from the chosen folder, whose sizes replace the defaults and
	/// drive MOVE_POINT_3D.
	/// </summary>
	private void Init3D() {
		var floorTemplate = new SpriteTemplate(_res, BASE_XHDPI + "grapodloga", 1);
		_fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Puste] = floorTemplate;
		BITMAP_WIDTH = floorTemplate.Width;
		BITMAP_HEIGHT = floorTemplate.Height;
		
		// Screen height is counted in units of 8.5 pixels and truncated. For example, 720 px gives
		// 84 units, which is under 90, so MDPI is used. 1000 px gives 117, so HDPI. 1080 px gives
		// 127, so basePath stays XHDPI.
		float UNIT = 8.5f;
		int heightUnits = (int)(UnityEngine.Screen.height / UNIT);
		
		if(heightUnits < 90) {
			basePath = BASE_MDPI;
		}
		else if(heightUnits < 122) {
			basePath = BASE_HDPI;
		}
		
		// Replaces the XHDPI floor entry with the one from the chosen folder. When basePath is
		// still XHDPI, this loads the same name again.
		_fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Puste] = new SpriteTemplate(_res, basePath + "grapodloga", 1);
		BITMAP_WIDTH = _fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Puste].Width;
		BITMAP_HEIGHT = _fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Puste].Height;
		// The floor height of the chosen folder sets the move point, so the offset scales with the
		// density folder rather than the XHDPI default.
		MOVE_POINT_3D = (int)(0.25 * BITMAP_HEIGHT);
		
		
		// All remaining 3D entries use basePath, so they come from the same density folder as the
		// floor that set the cell size.
		_fieldTypeSpriteTemplates3D[Field.FieldType.Bomba] = new SpriteTemplate(_res, basePath + "grazapalonabomba", 6);
		_fieldTypeSpriteTemplates3D[Field.FieldType.BonusMoneta] = new SpriteTemplate(_res, basePath + "gramoneta", 5);
		_fieldTypeSpriteTemplates3D[Field.FieldType.BonusOgien] = new SpriteTemplate(_res, basePath + "grakulaognista", 3);
		_fieldTypeSpriteTemplates3D[Field.FieldType.BonusSave] = new SpriteTemplate(_res, basePath + "grabonussave", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.BonusLoad] = new SpriteTemplate(_res, basePath + "grabonusload", 1);
		
		
		_fieldTypeSpriteTemplates3D[Field.FieldType.BonusZegar] = new SpriteTemplate(_res, basePath + "grazegar", 4);
		_fieldTypeSpriteTemplates3D[Field.FieldType.BonusZnikacz] = new SpriteTemplate(_res, basePath + "gradynamite", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.CofnRuch] = new SpriteTemplate(_res, basePath + "gracofacz", 3);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Drzwi] = new SpriteTemplate(_res, basePath + "gradrzwi", 2);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Exit] = new SpriteTemplate(_res, basePath + "graexit", 2);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Klucz] = new SpriteTemplate(_res, basePath + "graklucz", 4);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Puste] = new SpriteTemplate(_res, basePath + "grapuste", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Robot] = new SpriteTemplate(_res, basePath + "grarobot", 4);
		_fieldTypeSpriteTemplates3D[Field.FieldType.RuchomyOgien] = new SpriteTemplate(_res, basePath + "grakulaognista", 3);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Skrzynia1] = new SpriteTemplate(_res, basePath + "graskrzynia1", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Skrzynia2] = new SpriteTemplate(_res, basePath + "graskrzynia2", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Skrzynia3] = new SpriteTemplate(_res, basePath + "graskrzynia3", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Skrzynia4] = new SpriteTemplate(_res, basePath + "graskrzynia4", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.ZapalonaBomba] = new SpriteTemplate(_res, basePath + "grazapalonabomba", 6);
		_fieldTypeSpriteTemplates3D[Field.FieldType.NoField] = new SpriteTemplate(_res, basePath + "grapuste", 1);
		
		_fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.NoField] = new SpriteTemplate(_res, basePath + "grapuste", 1);
		
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener1] = new SpriteTemplate(_res, basePath + "grakontener1", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener2] = new SpriteTemplate(_res, basePath + "grakontener2", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener3] = new SpriteTemplate(_res, basePath + "grakontener3", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener4] = new SpriteTemplate(_res, basePath + "grakontener4", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener5] = new SpriteTemplate(_res, basePath + "grakontener5", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener6] = new SpriteTemplate(_res, basePath + "grakontener6", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener7] = new SpriteTemplate(_res, basePath + "grakontener7", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener8] = new SpriteTemplate(_res, basePath + "grakontener8", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener9] = new SpriteTemplate(_res, basePath + "grakontener9", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Kontener10] = new SpriteTemplate(_res, basePath + "grakontener10", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Mur1] = new SpriteTemplate(_res, basePath + "gramur1", 6);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Mur2] = new SpriteTemplate(_res, basePath + "gramur2", 5);
		_fieldTypeSpriteTemplates3D[Field.FieldType.NiszczonePudlo] = new SpriteTemplate(_res, basePath + "graniszczonykontener", 9);
		_fieldTypeSpriteTemplates3D[Field.FieldType.KontenerWildcard] = new SpriteTemplate(_res, basePath + "grakontenerwild", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.LaserPG] = new SpriteTemplate(_res, basePath + "gralaserpg", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.LaserPD] = new SpriteTemplate(_res, basePath + "gralaserpd", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.LaserLG] = new SpriteTemplate(_res, basePath + "gralaserlg", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.LaserLD] = new SpriteTemplate(_res, basePath + "gralaserld", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.LaserButton] = new SpriteTemplate(_res, basePath + "gralaserbutton", 2);
		_fieldTypeSpriteTemplates3D[Field.FieldType.TeleportIn] = new SpriteTemplate(_res, basePath + "grateleportin", 10);
		_fieldTypeSpriteTemplates3D[Field.FieldType.TeleportOut] = new SpriteTemplate(_res, basePath + "grateleportout", 10);
		_fieldTypeSpriteTemplates3D[Field.FieldType.StrzalLasera1] = new SpriteTemplate(_res, basePath + "grastrzallaser1", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.StrzalLasera2] = new SpriteTemplate(_res, basePath + "grastrzallaser2", 1);
		_fieldTypeSpriteTemplates3D[Field.FieldType.ZapalonyDynamit] = new SpriteTemplate(_res, basePath + "grazapalonydynamite", 3);
		
		_fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Kladka] = new SpriteTemplate(_res, basePath + "grakladka", 8);
		_fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Lawa] = new SpriteTemplate(_res, basePath + "gralawa", 2);
		_fieldGroundTypeSpriteTemplates3D[Field.FieldGroundType.Woda] = new SpriteTemplate(_res, basePath + "grawoda", 2);
		
		// Wybuch and SrodekWybuchu load the same resource into two separate templates, so each
		// needs its own delay below.
		_fieldTypeSpriteTemplates3D[Field.FieldType.SrodekWybuchu] = new SpriteTemplate(_res, basePath + "grawybuch", 11);
		_fieldTypeSpriteTemplates3D[Field.FieldType.Wybuch] = new SpriteTemplate(_res, basePath + "grawybuch", 11);
		

		// The delays go on the stored objects, so they must come after every assignment above.
		_fieldTypeSpriteTemplates3D[Field.FieldType.ZapalonaBomba].AnimationDelay = 200;
		_fieldTypeSpriteTemplates3D[Field.FieldType.NiszczonePudlo].AnimationDelay = 70;
		_fieldTypeSpriteTemplates3D[Field.FieldType.Wybuch].AnimationDelay = 80;
		_fieldTypeSpriteTemplates3D[Field.FieldType.SrodekWybuchu].AnimationDelay = 80;
		_fieldTypeSpriteTemplates3D[Field.FieldType.LaserButton].AnimationDelay = 300;
	}
	
	/// <summary>
	/// Fills the string-keyed table. Entries built with basePath follow the screen-dependent
	/// folder, while entries built with BASE_NODPI load from one folder at every screen size.
	/// </summary>
	private void InitOther() {
		_otherSpriteTemplates["edytoremptybox"] = new SpriteTemplate(_res, basePath + "edytoremptybox", 1);
		_otherSpriteTemplates["edytorlinia"] = new SpriteTemplate(_res, basePath + "edytorlinia", 1);
		_otherSpriteTemplates["edytorkostka"] = new SpriteTemplate(_res, basePath + "edytorkostka", 1);
        _otherSpriteTemplates["select"] = new SpriteTemplate(_res, basePath + "select", 1);
		_otherSpriteTemplates["select2d"] = new SpriteTemplate(_res, basePath + "select2d", 1);
		_otherSpriteTemplates["editorclickedfield2d"] = new SpriteTemplate(_res, basePath + "editorclickedfield2d", 1);
		_otherSpriteTemplates["editorboxbuttons"] = new SpriteTemplate(_res, basePath + "editorboxbuttons", 1);
		_otherSpriteTemplates["editorbonusbuttons"] = new SpriteTemplate(_res, basePath + "editorbonusbuttons", 1);
		_otherSpriteTemplates["editorotherbuttons"] = new SpriteTemplate(_res, basePath + "editorotherbuttons", 1);
		_otherSpriteTemplates["editorgroundbuttons"] = new SpriteTemplate(_res, basePath + "editorgroundbuttons", 1);
		_otherSpriteTemplates["grarobotmoveld"] = new SpriteTemplate(_res, basePath + "grarobotmoveld", 3);
		_otherSpriteTemplates["grarobotmovelg"] = new SpriteTemplate(_res, basePath + "grarobotmovelg", 3);
		_otherSpriteTemplates["grarobotmovepd"] = new SpriteTemplate(_res, basePath + "grarobotmovepd", 3);
		_otherSpriteTemplates["grarobotmovepg"] = new SpriteTemplate(_res, basePath + "grarobotmovepg", 3);
		_otherSpriteTemplates["grarobotdeadczas"] = new SpriteTemplate(_res, basePath + "grarobotdeadczas", 4);
		_otherSpriteTemplates["grarobotdeadwoda"] = new SpriteTemplate(_res, basePath + "grarobotdeadwoda", 7);
		_otherSpriteTemplates["grarobotdeadwybuch"] = new SpriteTemplate(_res, basePath + "grarobotdeadwybuch", 12);
		_otherSpriteTemplates["instkontenersall"] = new SpriteTemplate(_res, basePath + "instkontenersall", 1);
		_otherSpriteTemplates["grarobotremind"] = new SpriteTemplate(_res, basePath + "grarobotremind", 3);
		_otherSpriteTemplates["grarobotsukces"] = new SpriteTemplate(_res, basePath + "grarobotsukces", 2);
		_otherSpriteTemplates["grarobotpushld"] = new SpriteTemplate(_res, basePath + "grarobotpushld", 3);
		_otherSpriteTemplates["grarobotpushlg"] = new SpriteTemplate(_res, basePath + "grarobotpushlg", 3);
		_otherSpriteTemplates["grarobotpushpd"] = new SpriteTemplate(_res, basePath + "grarobotpushpd", 3);
		_otherSpriteTemplates["grarobotpushpg"] = new SpriteTemplate(_res, basePath + "grarobotpushpg", 3);
		_otherSpriteTemplates["frameld"] = new SpriteTemplate(_res, basePath + "frameld", 1);
		_otherSpriteTemplates["framelg"] = new SpriteTemplate(_res, basePath + "framelg", 1);
		_otherSpriteTemplates["framepd"] = new SpriteTemplate(_res, basePath + "framepd", 1);
		_otherSpriteTemplates["framepg"] = new SpriteTemplate(_res, basePath + "framepg", 1);
		_otherSpriteTemplates["framepionl"] = new SpriteTemplate(_res, basePath + "framepionl", 1);
		_otherSpriteTemplates["framepionp"] = new SpriteTemplate(_res, basePath + "framepionp", 1);
		_otherSpriteTemplates["framepoziom"] = new SpriteTemplate(_res, basePath + "framepoziom", 1);
		_otherSpriteTemplates["buttoncheckbox"] = new SpriteTemplate(_res, basePath + "buttoncheckbox", 2);
		_otherSpriteTemplates["statusy"] = new SpriteTemplate(_res, basePath + "statusy", 6);
		_otherSpriteTemplates["zigzaglogo"] = new SpriteTemplate(_res, basePath + "zigzaglogo", 1);
		_otherSpriteTemplates["zigzaglogoblack"] = new SpriteTemplate(_res, basePath + "zigzaglogoblack", 1);
		_otherSpriteTemplates["granofield2d"] = new SpriteTemplate(_res, basePath + "granofield2d", 1);
		_otherSpriteTemplates["grapodlogaquadruple"] = new SpriteTemplate(_res, basePath + "grapodlogaquadruple", 1);
		
		// Backgrounds, counters, frames and menu buttons are loaded from the NODPI folder, so
		// their source images do not change with screen height.
		_otherSpriteTemplates["backblue"] = new SpriteTemplate(_res, BASE_NODPI + "backblue", 1);
		_otherSpriteTemplates["backgreen"] = new SpriteTemplate(_res, BASE_NODPI + "backgreen", 1);
		_otherSpriteTemplates["backred"] = new SpriteTemplate(_res, BASE_NODPI + "backred", 1);
		_otherSpriteTemplates["backyellow"] = new SpriteTemplate(_res, BASE_NODPI + "backyellow", 1);
		_otherSpriteTemplates["topw"] = new SpriteTemplate(_res, BASE_NODPI + "topw", 1);
		_otherSpriteTemplates["top"] = new SpriteTemplate(_res, BASE_NODPI + "top", 1);
		_otherSpriteTemplates["bottomw"] = new SpriteTemplate(_res, BASE_NODPI + "bottomw", 1);
		_otherSpriteTemplates["bottom"] = new SpriteTemplate(_res, BASE_NODPI + "bottom", 1);
		_otherSpriteTemplates["poziomylicznik"] = new SpriteTemplate(_res, BASE_NODPI + "poziomylicznik", 1);
		_otherSpriteTemplates["gameoverlicznik"] = new SpriteTemplate(_res, BASE_NODPI + "gameoverlicznik", 1);
		_otherSpriteTemplates["ramkalev1"] = new SpriteTemplate(_res, BASE_NODPI + "ramkalev1", 1);
		_otherSpriteTemplates["ramkalev2"] = new SpriteTemplate(_res, BASE_NODPI + "ramkalev2", 1);
		_otherSpriteTemplates["ramkapom"] = new SpriteTemplate(_res, BASE_NODPI + "ramkapom", 1);
		_otherSpriteTemplates["button"] = new SpriteTemplate(_res, BASE_NODPI + "button", 1);
		_otherSpriteTemplates["statusy"] = new SpriteTemplate(_res, basePath + "statusy", 1);
		_otherSpriteTemplates["pg"] = new SpriteTemplate(_res, BASE_NODPI + "pg", 1);
		_otherSpriteTemplates["pd"] = new SpriteTemplate(_res, BASE_NODPI + "pd", 1);
		_otherSpriteTemplates["lg"] = new SpriteTemplate(_res, BASE_NODPI + "lg", 1);
		_otherSpriteTemplates["ld"] = new SpriteTemplate(_res, BASE_NODPI + "ld", 1);
		_otherSpriteTemplates["pg2d"] = new SpriteTemplate(_res, BASE_NODPI + "pg2d", 1);
		_otherSpriteTemplates["pd2d"] = new SpriteTemplate(_res, BASE_NODPI + "pd2d", 1);
		_otherSpriteTemplates["lg2d"] = new SpriteTemplate(_res, BASE_NODPI + "lg2d", 1);
		_otherSpriteTemplates["ld2d"] = new SpriteTemplate(_res, BASE_NODPI + "ld2d", 1);
		_otherSpriteTemplates["gamemenuexit"] = new SpriteTemplate(_res, BASE_NODPI + "gamemenuexit", 1);
		_otherSpriteTemplates["gamemenu2d"] = new SpriteTemplate(_res, BASE_NODPI + "gamemenu2d", 1);
		_otherSpriteTemplates["gamemenu3d"] = new SpriteTemplate(_res, BASE_NODPI + "gamemenu3d", 1);
		_otherSpriteTemplates["licznikczasu"] = new SpriteTemplate(_res, BASE_NODPI + "licznikczasu", 1);
		_otherSpriteTemplates["licznikpkt"] = new SpriteTemplate(_res, BASE_NODPI + "licznikpkt", 1);
		_otherSpriteTemplates["buttonlarge"] = new SpriteTemplate(_res, BASE_NODPI + "buttonlarge", 1);
		_otherSpriteTemplates["buttonmedium"] = new SpriteTemplate(_res, BASE_NODPI + "buttonmedium", 1);
		_otherSpriteTemplates["buttonmediumcheck"] = new SpriteTemplate(_res, BASE_NODPI + "buttonmediumcheck", 2);
		_otherSpriteTemplates["buttonsmall"] = new SpriteTemplate(_res, BASE_NODPI + "buttonsmall", 1);
		_otherSpriteTemplates["gamemenustrzalki"] = new SpriteTemplate(_res, BASE_NODPI + "gamemenustrzalki", 1);
		_otherSpriteTemplates["gamemenufinger"] = new SpriteTemplate(_res, BASE_NODPI + "gamemenufinger", 1);
		_otherSpriteTemplates["gamemenurestart"] = new SpriteTemplate(_res, BASE_NODPI + "gamemenurestart", 1);
		_otherSpriteTemplates["button"] = new SpriteTemplate(_res, BASE_NODPI + "button", 1);
		_otherSpriteTemplates["button2"] = new SpriteTemplate(_res, BASE_NODPI + "button2", 1);
		_otherSpriteTemplates["muteOn"] = new SpriteTemplate(_res, BASE_NODPI + "muteOn", 1);
		_otherSpriteTemplates["muteOff"] = new SpriteTemplate(_res, BASE_NODPI + "muteOff", 1);
		_otherSpriteTemplates["exitGame"] = new SpriteTemplate(_res, BASE_NODPI + "exitGame", 1);
		_otherSpriteTemplates["empty"] = new SpriteTemplate(_res, BASE_NODPI + "empty", 1);
		_otherSpriteTemplates["bar"] = new SpriteTemplate(_res, basePath + "bar", 1);
		_otherSpriteTemplates["barleft"] = new SpriteTemplate(_res, basePath + "barleft", 1);
		_otherSpriteTemplates["barright"] = new SpriteTemplate(_res, basePath + "barright", 1);
		// These two names have no folder prefix at all, unlike every other entry here.
		_otherSpriteTemplates["robotmenu"] = new SpriteTemplate(_res, "robo_256_256", 1);
		_otherSpriteTemplates["logo"] = new SpriteTemplate(_res, "logo", 1);
		
		   
		// The indexer lookups here require the keys to have been added above; a missing key would
		// throw KeyNotFoundException while the constructor runs.
		_otherSpriteTemplates["grarobotdeadczas"].AnimationDelay = 150;
		_otherSpriteTemplates["grarobotdeadwoda"].AnimationDelay = 150;
		_otherSpriteTemplates["grarobotremind"].AnimationDelay = 150;
		_otherSpriteTemplates["grarobotsukces"].AnimationDelay = 200;
	}
	
	/// <summary>
	/// Picks the table by the current mode. A type missing from that table makes the dictionary
	/// indexer throw KeyNotFoundException rather than return null.
	/// </summary>
	public virtual SpriteTemplate GetTemplateField(Field.FieldType type) {
		if(_mode3D) {
			return _fieldTypeSpriteTemplates3D[type];
		} else {
			return _fieldTypeSpriteTemplates2D[type];
		}
	}
	
	/// <summary>
	/// Same lookup as GetTemplateField, but on the ground-type tables.
	/// </summary>
	public virtual SpriteTemplate GetTemplateFieldGround(Field.FieldGroundType type) {
		if(_mode3D) {
			return _fieldGroundTypeSpriteTemplates3D[type];
		} else {
			return _fieldGroundTypeSpriteTemplates2D[type];
		}
	}
	
	/// <summary>
	/// Wraps the template in a non-animated sprite and scales it to the screen width. If the lookup
	/// yields null, it logs an exception and returns null, so callers must check the result.
	/// </summary>
	public virtual SpriteNotAnimated CreateSpriteByTemplateByID(string id) {
		SpriteTemplate tmpl = GetTemplateByID(id);
		if(tmpl != null) {
			var spr = new SpriteNotAnimated(tmpl);
			rescaleSpriteToScreen(spr);
			return spr;
		} else {
			Debug.LogException(new Exception("CreateSpriteByTemplateByID - tmpl is null!"));
			return null;
		}
	}
	
	/// <summary>
	/// Unlike CreateSpriteByTemplateByID, this does not call rescaleSpriteToScreen; the caller's
	/// scale is applied directly through the object initializer.
	/// </summary>
	public virtual Sprite CreateSpriteForRobot(string id, int scale) {
		SpriteTemplate tmpl = GetTemplateByID(id);
		if(tmpl != null) {
			return new Sprite(tmpl){Scale = scale};
		} else {
			Debug.LogException(new Exception("CreateSpriteAnimatedByTemplateByID - tmpl is null!"));
			return null;
		}
	}
	
	/// <summary>
	/// The scale is 75 at a width of 2048 and grows linearly with width, then is truncated. For
	/// example, width 1024 gives 0.5 * 75 = 37.5, stored as 37, and any width below 28 gives 0. The
	/// float cast stops the division from truncating to 0 for widths under 2048.
	/// </summary>
	public virtual void rescaleSpriteToScreen(Sprite spr) {
		var b = (float)ResolutionSettings.width() / 2048;
		spr.Scale = (int)(75 * b);
	}
	
	/// <summary>
	/// Uses the dictionary indexer directly, so an unknown id throws KeyNotFoundException instead
	/// of returning null.
	/// </summary>
	public virtual SpriteTemplate GetTemplateByID(string id)
	{
		return _otherSpriteTemplates[id];
	}
	
	/// <summary>
	/// Returns the cached template when the id is known. Otherwise it falls through to build an
	/// uncached template.
	/// </summary>
	public virtual SpriteTemplate GetTemplateByNameID(string id, int animnum) {
		if(_otherSpriteTemplates.ContainsKey(id)) {
			return GetTemplateByID(id);
		}
		// This template is built with null resources and the current basePath and is never stored,
		// so each call with the same unknown id creates a separate object.
		return new SpriteTemplate(null, basePath + id, animnum);
	}
}

}
