/*
 * Plays a fixed, scripted list of game steps one after another and switches the UI panels and
 * audio around that run. The start panel's begin event starts the GameTick coroutine. GameTick
 * hands each GameStepData in gameStepDatas to the game panel's Refresh, then waits that step's
 * NextStepDelay before moving on. A run can end in two ways, and both clear the shared isGaming
 * flag: the game panel's end event leads to OnGameOver (lost clip, end panel), and running past
 * the last step leads to OnGameEnd (end clip, over panel). A button on either result panel brings
 * back the start panel, and each new run starts again at the first step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sealed MonoBehaviour whose panel and audio fields must all be assigned in the Inspector, because
/// Start and the event handlers use every one of them without a null check.
/// </summary>
public sealed class GameController : MonoBehaviour
{
    /// <summary>
    /// Built once per instance when the field is initialized and read only by GameTick, which walks
    /// it by index from 0 to Count - 1, so list order is play order. The blank lines inside the
    /// initializer only group entries visually. The factory arguments are interpreted by
    /// GameStepData and GamePanel; this class itself reads only NextStepDelay from each entry.
    /// </summary>
    private readonly List<GameStepData> gameStepDatas = new List<GameStepData>()
    {
        GameStepData.CreateNoneData(5,3,3, "15:00"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "咳...咳咳......"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "这是哪？"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, ""),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "*！我被关在车后尾箱里！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, ""),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "......"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "是谁？？"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "救命啊！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, ""),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "这有台手机..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "不是我的手机..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "这台破手机只能发短信，不能打电话！"),
        GameStepData.CreateNarratorStepData(0.1f,DataType.Update),

        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "你被绑架了", "【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "我*！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "你是谁！？", "【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "绑匪，你要是报警我就*了你！", "【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateSelectStepData(5,DataType.Update, 1, new[] { "报警","不报警"},new[]{ "行，我不报警...","行，我不报警..."}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "很好，只要你乖乖听话，一切就好办", "【与陌生人联系中】"),

        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "我要***万赎金，你安排下", "【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "金额不小啊，还是先报警吧"),

        GameStepData.CreateChatStepData( 5,DataType.Update,ChatType.Right, "救命啊！我被绑架了！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Left, "先生冷静，跟我汇报下你目前的状况", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Right, "我不记得了，我只记得我醒来的时候在绑匪的车尾箱里，他要勒索我***万！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add,ChatType.Right, "车尾箱里一片漆黑，我真不知道自己在哪", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5, DataType.Add, ChatType.Left, "冷静，你听听看周围的声音，能识别一下自己在什么地方不？", "【与搜救队联系中】",3,1),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateSelectStepData(5,DataType.Update, 1, new[]{"在火车站旁","好像在过隧道","不知道，听不出来"} ,new []{"在火车站旁","好像在过隧道","不知道，听不出来"}),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Left, "我市有很多条隧道，公安真正缩小范围。你稍安勿躁，切勿惊动绑匪！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5, DataType.Update, "这么快就出隧道了！", 3, 3),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Right, "出隧道了！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5, DataType.Add, ChatType.Right, "隧道进出不到5分钟！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "这么短的隧道，可能是我市西部隧道中的其中一条隧道", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "我这边马上安排警力，在我市西部所有隧道口设路障。", "【与搜救队联系中】"),

        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "外面怎么这么吵？", -1, -1, "16:00"),
        GameStepData.CreateChatStepData(5,DataType.Add,ChatType.Right, "车停下来了", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "停车了？咋回事？", "【与搜救队联系中】"),
        GameStepData.CreateSelectStepData(5,DataType.Update, 0, new [] { "塞车了","车子可能没油了","不知道为啥要停车" } ,new []{"应该是塞车了","应该是塞车了","应该是塞车了"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "堵车是好事，能限制绑匪的移动", "【与搜救队联系中】"),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Left, "经我市交通系统查询，目前四环路和五环路西部正处于重度拥堵阶段。", "【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5, DataType.Add, ChatType.Right, "那你们赶紧趁着堵车时机快来救我！", "【与搜救队联系中】"),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Left, "嗯，我们已经出动警力赶往四环路和五环路进行排查！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData( 5,DataType.Update, "老天保佑，塞车塞久点吧！"),

        GameStepData.CreateNarratorStepData(5,DataType.Update, "噢！！！是警笛声！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "警车来了！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "警察终于来了！我有救了！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "HELP！！！救命啊！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "救命啊！我在这！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "****！别开车！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "不是说好的塞车塞到天亮么！你**在开玩笑么！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "救命啊！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "**！车子右拐开走了！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "********...."),
        GameStepData.CreateNarratorStepData( 5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "汽车右拐开走了！！！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData( 5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Right, "你们晚了一步！！！", "【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "人算不如天算", "【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "现在绑匪跑了，这会儿一路可是非常通畅啊！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update,"", 2,3),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "我们已经尽力了，毕竟四环路和五环路都在塞车，每辆汽车都得排查呀！", "【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "你刚说汽车右拐驶离了拥堵路段是吧", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "是的，我感觉汽车右拐开离拥堵路段后，便一路通畅了！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "那你感觉汽车右拐是开往哪个方向呢？", "【与搜救队联系中】"),
        GameStepData.CreateSelectStepData(5,DataType.Update, 2, new[]{"右拐掉头","驶入辅道","上高速了吧" },new []{"右拐掉头","驶入辅道","上高速了吧" }),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "你确定上高速了？", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Right, "非常肯定！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Right, "汽车现在的速度明显比塞车前要快的多！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "好的，目标已锁定我市唯一高速公路 环城高速", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "警方马上赶往环城高速各个收费口设伏！你坚持住！", "【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update,
            "还是先准备赎金吧，万一失手还不如交赎金来的实在..."),

        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Update,ChatType.Right, "兄弟，在么！？", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "嘿！啥事？", "【与朋友联系中】"),
        GameStepData.CreateSelectStepData(5,DataType.Update, 0, new[] { "我被绑架了！","算了，不说了" },new []{"我被绑架了！","算了，不说了"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "你喝多啦？这玩笑不可乱开啊", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add,ChatType.Right, "我真的被绑架了！不开玩笑", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5, DataType.Add,ChatType.Left, "**！你报警了吗？你在哪？", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData( 5,DataType.Add,ChatType.Right, "我当然报警了！我也不知道自己在哪...你别问那么多，现在有件重要的事交给你帮我办！", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "你到我家，找出我的银行卡，然后把银行卡交给警方。见到警察时就说是我让你这么做的，警察会明白是怎么回事的。", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add,ChatType.Left, "明白了，我马上行动。你一定要撑住！", "【与朋友联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Update,ChatType.Left, "赎金准备好后，今晚10点钟，把赎金放在XXX仓库旁的垃圾箱里。", "【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "**！绑匪发话了！"),
        GameStepData.CreateNarratorStepData(0.1f,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add,ChatType.Left, "如果我没拿到赎金或者你敢耍花招的话，那就别怪我", "【与陌生人联系中】"),
        GameStepData.CreateSelectStepData(5,DataType.Update,2,new []{"钱没有，命倒是有一条","我已经报警了，你能拿我怎么滴！","不回复"},new string[0]),

        GameStepData.CreateNarratorStepData(5, DataType.Update, "到高速收费站了！", -1, -1, "17:00"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "我听到警笛的声音，是警察！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "救命啊！救命啊！救命啊！"),
        GameStepData.CreateNarratorStepData(0.1f,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "闭嘴！", "【与陌生人联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "***！我报警了！你完蛋了！", "【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "被发现了！救命啊！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "救命啊！救命啊！我在这！......"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "哇啊！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "疼......"),
        GameStepData.CreateNarratorStepData(5, DataType.Update, "绑匪竟然硬闯收费口..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "拦不住..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "我要*了你！","【与陌生人联系中】"),
        GameStepData.CreateNarratorStepData(5, DataType.Update, "完了，绑匪要撕票..."),
        GameStepData.CreateSelectStepData(5,DataType.Update,1, new []{"饶命","我没了你也没法得到赎金，你自己看着办吧"},new []{"饶命","我没了你也没法得到赎金，你自己看着办吧"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "你要明白只有交赎金才有活路！","【与陌生人联系中】"),

        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update,"...",  -1, -1,"18:00"),
        GameStepData.CreateNarratorStepData(0.1f,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Update, ChatType.Left, "刚刚没有成功拦截绑匪驾驶的汽车，而且汽车下高速后还跟丢了","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "..刚刚你的朋友来到警局，把你的银行卡交给了我们","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "嗯，是我叫他来警局把我的银行卡交给你们的","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "我估计警方一时半会也没法筹集***万，所以还是从我的银行卡里取赎金吧","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "好的，请把你的银行卡密码告诉我，我们马上去提取赎金","【与搜救队联系中】"),
        GameStepData.CreateSelectStepData(5,DataType.Update,0, new []{"123456","算了，还是你们去慢慢准备赎金吧"},new []{"123456","算了，还是你们去慢慢准备赎金吧"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "我们马上去准备赎金","【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "?"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "怎么停车了？"),
        GameStepData.CreateNarratorStepData(5,DataType.Update,"...",-1,-1,"19:00"),
        GameStepData.CreateNarratorStepData(0.1f,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "绑匪停车了！","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "停车？","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "绑匪朝车尾箱走来了！！！","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "冷静，绑匪还未拿到赎金，你暂时是安全的！","【与搜救队联系中】"),
        GameStepData.CreateSelectStepData(5,DataType.Update,2, new []{"绑匪下车抽烟","绑匪下车去撒尿了","绑匪下车换车牌"},new []{"绑匪下车抽烟","绑匪下车去撒尿了","绑匪下车换车牌"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "那就不好办了，刚刚绑匪开车硬闯收费站时，我们已记录其车牌号...现在车牌一换便无法追踪，我们又回到了原点","【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "现在只能听天由命..."),

        GameStepData.CreateNarratorStepData(5,DataType.Update,"",1),
        GameStepData.CreateNarratorStepData(5,DataType.Update,"这是什么声音？"),
        GameStepData.CreateSelectStepData(5,DataType.Update,2,new []{"汽车行驶在立交桥下","汽车路过建筑工地","汽车在沿着铁轨行驶"},new []{"汽车行驶在立交桥下","汽车路过建筑工地","汽车在沿着铁轨行驶"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "找到了！全城只有一条道路是沿着铁路修建的，我们马上赶过去","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "尽快！","【与搜救队联系中】"),

        GameStepData.CreateChatStepData(5,DataType.Update,ChatType.Left, "兄弟，我已经把你的银行卡交给警方了！","【与朋友联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "ok！","【与朋友联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "你一定要坚持住！","【与朋友联系中】"),

        GameStepData.CreateNarratorStepData(5,DataType.Update, "过了这么久，搜救队怎么还没来?",-1,-1,"20:00"),
        GameStepData.CreateNarratorStepData(0.1f,DataType.Update),
        GameStepData.CreateChatStepData(5,DataType.Update,ChatType.Left, "我们已经挨着铁轨道路把附近的汽车都搜查了一遍，并没见着你的人影","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "绑匪是不是已经驶离这段路了？","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "不可能，我还能听到火车压过铁路的声音，绑匪一定还行驶在这段路上","【与搜救队联系中】"),

        GameStepData.CreateNarratorStepData(5,DataType.Update, "咦？绑匪怎么又停车了？"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateSelectStepData(5,DataType.Update,0, new []{"汽车停在加油站","汽车抛锚了","又堵车了"},new []{"汽车停在加油站，绑匪下车加油了！","汽车抛锚了","又堵车了"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "不可能，这条沿轨公路附近根本没有加油站。","【与搜救队联系中】"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "怎么回事？难道是我听错了？"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "不会吧，这确实是铁轨的声音啊！"),
        GameStepData.CreateSelectStepData(5,DataType.Update,1, new []{"难道是地铁的声音","这是轻轨的声音"},new []{"难道是地铁的声音","明白了，这是轻轨的声音！"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "不是铁路，是轻轨！原来汽车并不在铁路旁行驶，而是在轻轨旁行驶！","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "本城市有很多条轻轨！这要从何找起！？","【与搜救队联系中】"),

        GameStepData.CreateNarratorStepData(5, DataType.Update, "**！又怎么了？", -1, -1, "21:00"),
        GameStepData.CreateNarratorStepData(5, DataType.Update, "汽车好像撞到了什么东西"),
        GameStepData.CreateSelectStepData(5,DataType.Update,2, new []{"撞车啦","翻车了","撞倒了过马路的行人"},new []{"撞车啦","翻车了","汽车撞倒了过马路的行人！"}),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "刚刚绑匪开车撞倒了过马路的行人？","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "没错！","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "刚刚接到路人报案，确实有一辆黑色的别克在XX路段闯红灯撞倒了一个行人并逃逸。","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Right, "那辆黑色别克就是绑匪的车！","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "XX路段附近的警力已在该路段的尽头放置了爆胎钉","【与搜救队联系中】"),
        GameStepData.CreateChatStepData(5,DataType.Add, ChatType.Left, "这下他一定逃不掉！","【与搜救队联系中】"),

        GameStepData.CreateNarratorStepData(5,DataType.Update, "",-1,-1,"22:00"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "救命啊！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "**！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "HELP！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "哇啊啊啊啊啊！！！"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "喔哇啊啊啊啊啊..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "归西了么..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update,"",0),

        GameStepData.CreateNarratorStepData(5,DataType.Update, "......"),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "终于获救了..."),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
        GameStepData.CreateNarratorStepData(5,DataType.Update, "剧终"),
        GameStepData.CreateNarratorStepData(5,DataType.Update),
    };

    /// <summary>
    /// While true, Update writes Time.timeScale = 0 every frame, which freezes scaled-time waits
    /// such as GameTick's WaitForSeconds. While false, Update writes 1 every frame, so a time scale
    /// set anywhere else is overwritten on the next frame.
    /// </summary>
    public bool pass;
    /// <summary>
    /// One-shot trigger as a public field: Update clears it on the next frame and calls StartGame.
    /// Setting it true once therefore starts exactly one extra GameTick run, with no music and no
    /// panel change.
    /// </summary>
    public bool start;

    /// <summary>
    /// Start assigns a callback on this panel and on the three panels below it, so a missing
    /// reference makes Start fail before any callback is wired.
    /// </summary>
    [SerializeField] private GamePanel m_GamePanel;
    [SerializeField] private StartPanel m_StratPanel;
    [SerializeField] private EndPanel m_EndPanel;
    [SerializeField] private OverPanel m_OverPanel;

    /// <summary>
    /// One source plays both the track started in OnBeginGame and the one-shot result clips. Each
    /// exit method calls Stop on it before PlayOneShot, so the track ends and the clip that follows
    /// is not cut off.
    /// </summary>
    [SerializeField] private AudioSource m_AudioSource;
    [SerializeField] private AudioClip m_LostAudioClip;
    [SerializeField] private AudioClip m_EndAudioClip;

    /// <summary>
    /// Run flag shared by GameTick and the two exit methods. GameTick sets it true on entry, and
    /// OnGameOver and OnGameEnd clear it. The loop tests it after every Refresh and at each pass of
    /// the while.
    /// </summary>
    private bool isGaming;

    private void Awake()
    {
        // Keeps the device screen from dimming or locking, because the steps advance on timers and
        // the player may not touch the screen for long stretches.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Start()
    {
        // Plain assignment, not +=, so each of these four lines replaces whatever handler the
        // panel field held before, and a second Start-like call would not double the handlers.
        m_GamePanel.OnGameEndEvent = OnListenerGameEndEventHandler;
        m_StratPanel.BeginGameEvent = OnBeginGame;
        m_EndPanel.OnEndButtonClicked = OnEndButtonClicked;
        m_OverPanel.OnOverButtonClicked = OnOverButtonClicked;
        // Silences the source, for example if it was set to play on awake, so music begins only
        // when OnBeginGame calls Play.
        m_AudioSource.Stop();
    }

    private void Update()
    {
        // Cleared before StartGame is called, so the flag fires once per true setting rather than
        // starting a new coroutine every frame.
        if (start)
        {
            start = false;
            StartGame();
        }

        // Evaluated every frame, so toggling pass takes effect within one frame and the time scale
        // can never stay at any value other than 0 or 1.
        if (pass) Time.timeScale = 0;
        else Time.timeScale = 1;
    }

    public void StartGame()
    {
        // Starts a run without playing audio or hiding the start panel, unlike OnBeginGame. Each
        // call creates its own GameTick, which begins at step 0 and sets isGaming to true.
        StartCoroutine(GameTick());
    }

    private void OnEndButtonClicked()
    {
        // Both result buttons do the same thing: show the start panel and hide both result panels.
        // That way, whichever exit was taken, the screen is back to where a new run can begin.
        GameUtilities.SetActiveEx(m_StratPanel, true);
        GameUtilities.SetActiveEx(m_EndPanel, false);
        GameUtilities.SetActiveEx(m_OverPanel, false);
    }

    private void OnOverButtonClicked()
    {
        // Same three steps as OnEndButtonClicked, reached from the over panel shown by OnGameEnd.
        GameUtilities.SetActiveEx(m_StratPanel, true);
        GameUtilities.SetActiveEx(m_EndPanel, false);
        GameUtilities.SetActiveEx(m_OverPanel, false);
    }

    private void OnBeginGame()
    {
        // StartCoroutine runs GameTick at once up to its first yield, so isGaming is already true
        // and the first Refresh call has happened before the music starts and the start panel
        // hides.
        StartCoroutine(GameTick());
        m_AudioSource.Play();
        GameUtilities.SetActiveEx(m_StratPanel, false);
    }

    private void OnListenerGameEndEventHandler()
    {
        // Thin wrapper that forwards the game panel's end event to OnGameOver.
        OnGameOver();
    }

    private void OnGameOver()
    {
        // Clearing isGaming is what ends the running loop. GameTick sees it as soon as the current
        // Refresh yield completes and breaks before the delay, so the index is not advanced and no
        // later step is shown.
        isGaming = false;
        StopCoroutine(GameTick());

        // Stop comes before PlayOneShot on purpose: it ends the background track, and then the
        // lost clip plays on the same source. In the other order the clip would be silenced too.
        m_AudioSource.Stop();
        m_AudioSource.PlayOneShot(m_LostAudioClip);

        // Only the end panel is shown; the start panel stays hidden until the button on this panel
        // calls OnEndButtonClicked.
        GameUtilities.SetActiveEx(m_EndPanel, true);
    }

    private void OnGameEnd()
    {
        // Reached from GameTick after the last step has run its delay. GameTick breaks right after
        // this call, so the flag mostly marks the run as finished for anything else that reads it.
        isGaming = false;

        m_AudioSource.Stop();
        StopCoroutine(GameTick());

        // Plays after Stop, for the same reason as in OnGameOver. The end clip here is the
        // counterpart of the lost clip there.
        m_AudioSource.PlayOneShot(m_EndAudioClip);

        // Shows the over panel, whose button later calls OnOverButtonClicked to return to the
        // start panel.
        GameUtilities.SetActiveEx(m_OverPanel, true);
    }

    private IEnumerator GameTick()
    {
        // Set on every entry, so a run started after either exit loops again even though that exit
        // left the flag false.
        isGaming = true;

        // Local to this run, so each new run starts from the first entry. It advances only after
        // both the Refresh and the delay for the current step have finished; for example, step 3
        // is not refreshed until step 2's wait ends.
        int index = 0;
        while (isGaming)
        {
            if (index < gameStepDatas.Count)
            {
                var stepData = gameStepDatas[index];

                // Yields whatever Refresh returns, so this coroutine resumes only when Unity
                // resumes it after that value. The isGaming check below is the first thing that
                // runs afterwards.
                yield return m_GamePanel.Refresh(stepData);
                // isGaming is false here when something cleared it during Refresh, such as the
                // panel's end event. The loop then leaves before the delay and before index moves
                // on, so no later step is shown. OnGameOver has already run, so it is not called
                // again: that would stop the lost clip it has just played.
                if (isGaming == false)
                {
                    break;
                }

                // Scaled-time wait: with a NextStepDelay of 5 and pass false, the next Refresh
                // starts 5 seconds after this one finished. While pass holds Time.timeScale at 0,
                // the wait never completes. A delay of 0.1 resumes after a few frames at typical
                // frame rates.
                yield return new WaitForSeconds(stepData.NextStepDelay);
                index++;
            }
            else
            {
                // Reached only when index equals Count, after the last entry's delay. With an
                // empty list this happens on the first pass, before any Refresh, so the run ends
                // with the end clip and the over panel straight away.
                OnGameEnd();
                break;
            }
        }

        // Runs after either break and waits one more frame before the coroutine finishes; nothing
        // else follows it.
        yield return null;
    }
}
