/*
 * Holds the game's text: translation tables read from files under Config/Translation, fixed
 * message lists for crew and friend dialogue, and name and biography lists split from assigned
 * TextAssets. Start does all the loading once, in this order: translation files, the saved
 * language choice, the hard-coded messages, then LoadNames. Until Start has run, every list is
 * empty. currentlang gives TranslateLabel the table whose name equals LANGUAGE. The GenerateRandom
 * methods draw uniformly from the name lists, and nothing in this class reads the message lists.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class TextLibrary : MonoBehaviour {
	
	/// <summary>
	/// Message pools that Start fills once with fixed strings; each is empty before Start runs.
	/// </summary>
	internal List<string> ActionInfos = new List<string>();
	internal List<string> STORY_StartSail = new List<string>();
	internal List<string> STORY_EndSail = new List<string>();
	internal List<string> STORY_SuddenSail = new List<string>();
	internal List<string>StopSailMessages = new List<string>();
	internal List<string>SailMessages = new List<string>();
	internal List<string>HitMessages = new List<string>();
    internal List<string> IdleMessages = new List<string>();
    internal List<string> IdleTribal = new List<string>();
    internal List<string> IdleChineseMessages = new List<string>();
    internal List<string> IdleSpanishMessages = new List<string>();
    internal List<string> IdleVikingMessages = new List<string>();
    internal List<string>IdleImperialMessages = new List<string>();
	internal List<string>CombatMessages = new List<string>();
	internal List<string>EatMessages = new List<string>();
	internal List<string>ReadyMessages = new List<string>();
	internal List<string>FireMessages = new List<string>();
	internal List<string>HungerMessages = new List<string>();
	internal List<string>GrappleMessages = new List<string>();
    internal List<string> CaptureMessages = new List<string>();
    internal List<string> PlunderMessages = new List<string>();
	internal List<string>OrderMessages = new List<string>();
	internal List<string>NegativeMessages = new List<string>();
	internal List<string>AgreeMessages = new List<string>();
    internal List<string> ReprimandMessages = new List<string>();

	/// <summary>
	/// Name pools that LoadNames fills from the matching Prefab_ assets; every pool except CrewName
	/// has all its spaces removed.
	/// </summary>
	internal List<string>FirstName = new List<string>();
	internal List<string>FirstNameFemale = new List<string>();
	internal List<string>SurrName = new List<string>();
	internal List<string>TownName = new List<string>();
	internal List<string>IslandName = new List<string>();
	internal List<string>CrewName = new List<string>();

	/// <summary>
	/// Newline-separated name lists; each must be assigned, because LoadNames reads .text from all
	/// of them with no null check.
	/// </summary>
	public TextAsset Prefab_IslandNames;
	public TextAsset Prefab_FirstNamesFemale;
	public TextAsset Prefab_FirstNames;
	public TextAsset Prefab_SurrNames;  
	public TextAsset Prefab_TownsNames; 
	public TextAsset Prefab_CrewNames;

	// friend definitions
	internal List<string> friend_hello = new List<string>();
	internal List<string> friend_tavernrum = new List<string>();
    internal List<string> friend_weaponupgrade = new List<string>();
    internal List<string> friend_weaponupgrade_merchant = new List<string>();
    internal List<string> friend_tavernagree = new List<string>();
	internal List<string> friend_neutral = new List<string>();
	internal List<string> friend_negative = new List<string>();
    internal List<string> friend_thief = new List<string>();
	internal List<string> friend_impressed = new List<string>();
	internal List<string> friend_happy = new List<string>();
	internal List<string> friend_bad = new List<string>();

	// player biography definition
	public TextAsset Prefab_PI_past;
	/// <summary>
	/// Like the name assets, these must be assigned; LoadNames splits their lines into bio_past,
	/// bio_attitude and bio_build.
	/// </summary>
	public TextAsset Prefab_PI_attitude;
	public TextAsset Prefab_PI_build;
	internal List<string> bio_past = new List<string>();
	internal List<string> bio_attitude = new List<string>();
	internal List<string> bio_build = new List<string>();

    /// <summary>
    /// Default language key; Start replaces it with the saved PlayerPrefs value "language" when one
    /// exists. It must equal a Translation.trans exactly, case included, for currentlang to find a
    /// table. TranslateLabel shows the untranslated text whenever this reads English in any letter
    /// case.
    /// </summary>
    public string LANGUAGE = "中文";
    /// <summary>
    /// One table per file in Config/Translation, in the order Directory.GetFiles returns them,
    /// including files with no entries.
    /// </summary>
    public List<Translation> TranslationsSystem = new List<Translation>();

    /// <summary>
    /// Linear search using ordinal, case-sensitive string equality; if two files declare the same
    /// language, the one earlier in TranslationsSystem wins. Returns null when nothing matches, and
    /// TranslateLabel then leaves the label text as it is.
    /// </summary>
    public Translation currentlang()
    {
        for(int i = 0; i<TranslationsSystem.Count; i++)
        {
            if(TranslationsSystem[i].trans == LANGUAGE)
                    {return TranslationsSystem[i];}
        }
        return null;
    }



	// Use this for initialization
	void Start ()
    {
        // The path is relative to the process working directory, and GetFiles throws if the folder
        // is missing. With no search pattern, every file in the folder is read, whatever its
        // extension.
        string[] files = Directory.GetFiles(Path.Combine("Config", "Translation"));
        for(int i=0; i<files.Length; i++)
        {
               string[] lines = File.ReadAllLines(files[i]);
               Translation T = new Translation();
               // The first line names the language, so each file needs at least one line, since
               // index 0 is read unconditionally.
               T.trans = lines[0];
               for(int l=1; l<lines.Length; l++)
               {
                   if(lines[l].Length >0)
                   {
                       // Empty lines and lines starting with '-' or a space add nothing to the
                       // table.
                       if(lines[l][0]  != '-' && lines[l][0]  != ' ')
                       {
                           // Empty pieces are dropped, so "Start=Go" gives key "Start" and value
                           // "Go", and "Start=A=B" keeps only "A". Both "=A" and "Start=" leave
                           // one piece and are skipped below. Spaces around the "=" stay in the
                           // key or value.
                           string[]parse = lines[l].Split(new string[]{"="}, StringSplitOptions.RemoveEmptyEntries);
                           if (parse.Length > 1)
                           {
                               // The indexer is used rather than Add, so a key repeated within one
                               // file keeps its last value instead of throwing.
                               T.letter[parse[0]] = parse[1];
                           }
                          
                        }
                   }
               }
               TranslationsSystem.Add(T);
        }

        // A saved value that matches no trans makes currentlang return null, so labels stay
        // untranslated.
        if (PlayerPrefs.HasKey("language")) { LANGUAGE = PlayerPrefs.GetString("language"); };
        // Needs a scene object named exactly LANGUAGE that carries a UILabel; if the object is
        // absent, calling GetComponent on the null result throws, and the rest of Start, LoadNames
        // included, never runs.
        GameObject.Find("LANGUAGE").GetComponent<UILabel>().text = LANGUAGE;

		#region Language

		// Repeated strings, here and in other lists, are kept as separate entries and are counted
		// in Count.
		friend_negative.Add("才不！");
		friend_negative.Add("我没心情。");
		friend_negative.Add("滚开！");
		friend_negative.Add("无聊！" );
		friend_negative.Add("不可能！");
		friend_negative.Add("我为什么要浪费我的时间？");
		friend_negative.Add("不可能的。");
		friend_negative.Add("滚开！");
		friend_negative.Add("不不不！");
		friend_negative.Add("我宁愿去跟鲨鱼玩！");
		friend_negative.Add("你真烦人！");
		friend_negative.Add("这地方太烂了！");
		friend_negative.Add("我为什么要跟你交朋友？");
		friend_negative.Add("我真的不喜欢你，先生。");
		friend_negative.Add("笨蛋……");
		friend_negative.Add("旱鸭子！");
		friend_negative.Add("闭嘴！");
		friend_negative.Add("别废话了！");
		friend_negative.Add("啦啦啦！");
		
		friend_impressed.Add("厉害！");
		friend_impressed.Add("不错！");
		friend_impressed.Add("我喜欢！");
		friend_impressed.Add("哇！");
		friend_impressed.Add("嗯……");
		
		// These entries, like those in friend_bad, friend_weaponupgrade and friend_hello, contain
		// the literal token [X]; this class never replaces it.
		friend_happy.Add("我喜欢你，[X]！");
		friend_happy.Add("我们会成为好朋友的，[X]！");
		friend_happy.Add("下次我请你喝朗姆酒！");
		friend_happy.Add("我们的友谊会走向何方，[X]？");
		friend_happy.Add("这肯定会很棒的！"); // 5
		
		friend_bad.Add("我不喜欢你，[X]！");
		friend_bad.Add("我们不会成为朋友的，[X]！");
		friend_bad.Add("我不想跟你一起喝酒，[X]！");
		friend_bad.Add("又是你，[X]！");
		friend_bad.Add("这不会有好结果的！");//5
		
		friend_weaponupgrade.Add("升级我的[X]！");
		friend_weaponupgrade.Add("[X]需要磨砺！");//2

        friend_weaponupgrade_merchant.Add("是，先生！");
        friend_weaponupgrade_merchant.Add("那个需要100金币！");
        friend_weaponupgrade_merchant.Add("我会升级你的武器！");

        friend_thief.Add("别管我！");
        friend_thief.Add("我只是路过而已！");
        friend_thief.Add("外套不错啊！");
        friend_thief.Add("小心这个镇子，到处是小偷！"); 		
		
		friend_neutral.Add("这天气太棒了！");
		friend_neutral.Add("你航行多久了？");
		friend_neutral.Add("水手！");
		friend_neutral.Add("伙计还是好朋友？");
		friend_neutral.Add("懂吗……？");
		friend_neutral.Add("这肯定会很棒的！");
		friend_neutral.Add("冒险在等着我们！");
		friend_neutral.Add("我能跟你谈谈吗？");
		friend_neutral.Add("我父亲认识你父亲！");
		friend_neutral.Add("我需要女人！");
		friend_neutral.Add("我需要更多金币！");
		friend_neutral.Add("下次我请你喝酒！"); 
		friend_neutral.Add("第一杯烈酒很不错！");
		friend_neutral.Add("我都有点无聊了，谢谢！");
		friend_neutral.Add("呀！");
		
		
		friend_hello.Add("你好，[X]！");
		friend_hello.Add("你好，[X]！");
		friend_hello.Add("喂，[X]！");
		friend_hello.Add("[X]，伙计！");
		friend_hello.Add("咋了，[X]？");
		friend_hello.Add("那不是[X]吗？");
		friend_hello.Add("你好，[X]！");
		friend_hello.Add("哟，你好，[X]！");
		friend_hello.Add("嗨，[X]！"); // 9
		
		friend_tavernagree.Add("等一下……");
		friend_tavernagree.Add("你来了……");
		friend_tavernagree.Add("来了！");//3
		
		friend_tavernrum.Add("我需要朗姆酒！");
		friend_tavernrum.Add("给我一些烈酒！");
		friend_tavernrum.Add("我要喝的！");
		friend_tavernrum.Add("给我一些烈酒！");
		friend_tavernrum.Add("给我点喝的，你这旱鸭子！");
		friend_tavernrum.Add("朗姆酒才是我唯一的朋友。");//6
		
	
		

		OrderMessages.Add("出发！");
		OrderMessages.Add("到那里去！");
		OrderMessages.Add("去那里！");//3
		
		NegativeMessages.Add("才不！");
		NegativeMessages.Add("我没心情。");
		NegativeMessages.Add("滚开！");
		NegativeMessages.Add("无聊！" );
		NegativeMessages.Add("不可能！");
		NegativeMessages.Add("你要我去哪？");
		NegativeMessages.Add("不可能的。");
		NegativeMessages.Add("船长，滚开！");
		NegativeMessages.Add("不！");//9
		NegativeMessages.Add("我宁愿去跟鲨鱼玩！");
		NegativeMessages.Add("随便你吊死我还是打死我，我都不做！"); 
		NegativeMessages.Add("有史以来最烂的船长！");
		NegativeMessages.Add("你凭什么当我老大？");
		NegativeMessages.Add("我真的不喜欢你，先生。");//14
		NegativeMessages.Add("恕我冒昧，你还是去找别人吧。");//15
		
		AgreeMessages.Add("是，船长");
		AgreeMessages.Add("没问题，我这就去，先生！");
		AgreeMessages.Add("我的荣幸，船长！");
		AgreeMessages.Add("是！");
		AgreeMessages.Add("没问题，先生！");
		AgreeMessages.Add("很乐意服从");
		AgreeMessages.Add("我这就去！");
		AgreeMessages.Add("没问题！");
		AgreeMessages.Add("我都有点无聊了，谢谢！");
		AgreeMessages.Add("邪恶之人从不休息！");//10
		
		CaptureMessages.Add("我们要夺取那艘船！");
		CaptureMessages.Add("占领那艘船！");
		CaptureMessages.Add("我们要拿下那艘船！");//3
		
		PlunderMessages.Add("轰！" );
		PlunderMessages.Add("看那记爆炸！" );
		PlunderMessages.Add("毁灭！");

        ReprimandMessages.Add("去干活！");
        ReprimandMessages.Add("别偷懒！");
        ReprimandMessages.Add("马上就去，否则我就不客气了！");
        ReprimandMessages.Add("你宁愿跳海吗？");//4

        ActionInfos.Add("在世界地图上选择目的地！");
        // (A) stays a literal token inside the string; this class does not fill it in.
        STORY_StartSail.Add("那我们就航行到 (A)！");
        STORY_StartSail.Add("领航导，航向 (A)！");//2
		
        STORY_EndSail.Add("经过一段漫长的航行，我们终于到了！");//1
		
        STORY_SuddenSail.Add("突然之间我们发现了 (A)！");//1
		
        SailMessages.Add("是时候出航了！");
        SailMessages.Add("作好准备！");

        GrappleMessages.Add("要放抓钩了！");
        GrappleMessages.Add("拿起你的抓钩！");//2

        HitMessages.Add("呃" );
        HitMessages.Add("呃" );
        HitMessages.Add("呃" );
        HitMessages.Add("啊" );



		FireMessages.Add("开火！");
		FireMessages.Add("轰！");//2
		
		HungerMessages.Add("我需要食物！");
		HungerMessages.Add("我需要厨师来做饭！");
		HungerMessages.Add("我饿死了！");
		HungerMessages.Add("给我吃的，否则我就死了！");
		HungerMessages.Add("我可以吃掉一匹马！");
		HungerMessages.Add("我好饿！");
		HungerMessages.Add("给我们吃的，你这杂种！");
		HungerMessages.Add("为什么没有朗姆酒了？！");
		
        IdleImperialMessages.Add("是，先生！");
        IdleImperialMessages.Add("肃静！");
        IdleImperialMessages.Add("停下！");

        IdleChineseMessages.Add("钦锵楚！");
        IdleChineseMessages.Add("钦呼！");
        IdleChineseMessages.Add("希哟浦！");

        IdleVikingMessages.Add("砍啊！砍啊！砍啊！");
        IdleVikingMessages.Add("冲啊！杀啊！");
        IdleVikingMessages.Add("嗷呜！");

        IdleSpanishMessages.Add("哈哈哈");
        IdleSpanishMessages.Add("米戈达！");
        IdleSpanishMessages.Add("呼啊呼啊哈哈！");

		IdleMessages.Add("海盗最喜欢的电影是“ARRRR”级电影！");
        IdleMessages.Add("海上风浪越大，我们航行得越顺畅。啊嘿！");
        IdleMessages.Add("海盗生活才是王道。啊嘿。");
		IdleMessages.Add("哟呵呵！");
		IdleMessages.Add("啊嘿！");
		IdleMessages.Add("呀！");
		IdleMessages.Add("到处乱搞？");
		IdleMessages.Add("嗯");
		IdleMessages.Add("啊喂！我们去出海吧！");
		IdleMessages.Add("我的烈酒哪去了！");
		IdleMessages.Add("你要把一个喝酒的水手怎么样？");
		IdleMessages.Add("谁知道什么叫海上棚屋吗？");
		IdleMessages.Add("扑克牌哪去了？");
		IdleMessages.Add("今天谁望风呢？");
		IdleMessages.Add("再给我来一个水手！");
		IdleMessages.Add("生活很美好，有什么理由不是呢？毕竟我是个海盗啊。");
		
        IdleTribal.Add("孟波！");
        IdleTribal.Add("赞！" );
        IdleTribal.Add("阿库库！" );
        IdleTribal.Add("阿基基！" );
        IdleTribal.Add("拉库！" );
		
		CombatMessages.Add("死人不会讲故事！");
		CombatMessages.Add("贱狗！");
		CombatMessages.Add("把他吊在桁端上！");
		CombatMessages.Add("不留活口！");
		CombatMessages.Add("绝不留情！");
		CombatMessages.Add("你去死！");
		CombatMessages.Add("流氓！");
		CombatMessages.Add("你根本不是我的对手，呀！");
		CombatMessages.Add("我要拨了你的牙！");
		CombatMessages.Add("干掉他们！");
		CombatMessages.Add("如果他们不马上投降的话，就不要手下留情！");
		CombatMessages.Add("尽情掠夺，不留情面！");
		
		EatMessages.Add("好耶！");
		EatMessages.Add("食物！");
		EatMessages.Add("有吃的！");
		EatMessages.Add("食物！");
		
		ReadyMessages.Add("准备！");
		ReadyMessages.Add("下一个！");
		
		StopSailMessages.Add("停下船帆！");
        StopSailMessages.Add("停船！" );
        StopSailMessages.Add("停下，停下，停下！" );
		StopSailMessages.Add("抛锚！");


		#endregion

		// The name and biography lists stay empty until this call, so calling a GenerateRandom
		// method earlier throws.
		LoadNames();
	}
	
	#region Custom Names

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so each index runs from 0 to
    /// Count-1. With 3 first names and 2 surnames, this picks one of 6 pairs and joins them with a
    /// single space. With an empty list, Range(0,0) returns 0, and indexing the list at 0 throws.
    /// </summary>
    public string GenerateRandomName()
    {
        return (FirstName[UnityEngine.Random.Range(0, FirstName.Count)] + " " + SurrName[UnityEngine.Random.Range(0, SurrName.Count)]);
    }

    /// <summary>
    /// Same draw as the first half of GenerateRandomName, with no surname.
    /// </summary>
    public string GenerateRandomSingleName()
    {
        return (FirstName[UnityEngine.Random.Range(0, FirstName.Count)]);
    }

    /// <summary>
    /// Takes the first name from FirstNameFemale and the surname from the shared SurrName list.
    /// </summary>
    public string GenerateRandomNameFemale()
    {
        return (FirstNameFemale[UnityEngine.Random.Range(0, FirstNameFemale.Count)] + " " + SurrName[UnityEngine.Random.Range(0, SurrName.Count)]);
    }

    public string GenerateRandomTownName()
    {
        return (TownName[UnityEngine.Random.Range(0, TownName.Count)]);
    }

    public string GenerateRandomIslandName()
    {
        return (IslandName[UnityEngine.Random.Range(0, IslandName.Count)]);
    }

    /// <summary>
    /// CrewName entries keep their inner spaces, so multiword crew names come back unchanged.
    /// </summary>
    public string GenerateRandomCrewName()
    {
        return (CrewName[UnityEngine.Random.Range(0, CrewName.Count)]);
    }

    #endregion

    # region Skill Define




    private void LoadSkills()
    {

    }

	private void LoadNames()
	{

		// Entries are split on '\n' only, and the Length check drops empty pieces, such as the one
		// after a trailing newline. Replace removes every space, inner ones too, so "Anne Marie"
		// is stored as "AnneMarie".
		string[] F = Prefab_FirstNames.text.Split (new char[]{'\n'});
		for(int i=0; i<F.Length; i++) { 
			if(F[i].Length >0 ) {
				FirstName.Add(F[i].Replace(" ", string.Empty));
			}
		}

        // Female first names follow the same split, empty-line and space-removal rules.
        F = Prefab_FirstNamesFemale.text.Split(new char[] { '\n' });
        for (int i = 0; i < F.Length; i++)
        {
            if (F[i].Length > 0)
            {
                FirstNameFemale.Add(F[i].Replace(" ", string.Empty));
            }
        }

		F = Prefab_IslandNames.text.Split (new char[]{'\n'});
		for(int i=0; i<F.Length; i++) { 
			if(F[i].Length >0 ) { 
				IslandName.Add(F[i].Replace(" ", string.Empty)); 
			}
		}

		F = Prefab_SurrNames.text.Split (new char[]{'\n'});
		for(int i=0; i<F.Length; i++) { 
			if(F[i].Length >0 ) { 
				SurrName.Add(F[i].Replace(" ", string.Empty));
			} 
		}

		F = Prefab_TownsNames.text.Split (new char[]{'\n'});
		for(int i=0; i<F.Length; i++) { 
			if(F[i].Length >0 ) { 
				TownName.Add(F[i].Replace(" ", string.Empty));
			} 
		}

		F = Prefab_CrewNames.text.Split (new char[]{'\n'});
		// Crew names skip the Replace step, so any spaces inside an entry are kept.
		for(int i=0; i<F.Length; i++) { if(F[i].Length >0 ) { CrewName.Add(F[i]); } }



		// player biograhy
		F = Prefab_PI_past.text.Split (new char[]{'\n'});
		// bio_past keeps only lines longer than 5 characters, so a 4-character line like "none" is
		// dropped. bio_attitude and bio_build drop only empty lines.
		for(int i=0; i<F.Length; i++) { if(F[i].Length >5 ) { bio_past.Add(F[i]); } }
		F = Prefab_PI_attitude.text.Split (new char[]{'\n'});
		for(int i=0; i<F.Length; i++) { if(F[i].Length >0 ) { bio_attitude.Add(F[i]); } }
		F = Prefab_PI_build.text.Split (new char[]{'\n'});
		for(int i=0; i<F.Length; i++) { if(F[i].Length >0 ) { bio_build.Add(F[i]); } }
	}
	#endregion
	
}
