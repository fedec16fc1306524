/*
 * Produces every player-facing string for stealing, getting caught and the follow-up dialog in
 * Chinese, Japanese, Korean or English. Each public member asks three private detectors in a fixed
 * order (Chinese, Japanese, Korean) about the active language folder name and falls back to
 * English when none matches. Nothing is cached: the language is read again on every call, so a
 * language switch shows on the next call. Many members pass their phrasings to Pick, which draws
 * one with Verse's shared random generator. Repeated calls or property reads can therefore return
 * different text, and each call uses up one random draw.
 */
using System;
using UnityEngine;
using Verse;

namespace StealMod.Core
{
    /// <summary>
    /// Stateless static class: it has no fields, and every property is computed again on each read
    /// rather than stored.
    /// </summary>
    public static class StealLang
    {
        // 获取当前语言文件夹名（如 "English", "ChineseSimplified", "Japanese", "Russian"）
        private static string Lang
        {
            // Resolves the folder name in two steps. The live language database comes first. If
            // that is null or empty, the saved preference is used, and if the preference is null
            // as well the result is "English".
            get
            {
                // The null-conditional returns null while no active language is set, which sends
                // control to the preference fallback below instead of throwing.
                var folder = LanguageDatabase.activeLanguage?.folderName;
                if (!string.IsNullOrEmpty(folder)) return folder;
                // The ?? operator only replaces null. An empty preference string comes back as "",
                // which no detector matches, so the callers still end up in their English branch.
                return Prefs.LangFolderName ?? "English";
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison, unlike the lowercase substring detectors below.
        /// </summary>
        private static bool IsLang(string name) => Lang == name;

        // 更具体的语言匹配：支持多种 folderName 格式
        private static bool IsCN()
        {
            // The ?? "" guard keeps ToLowerInvariant from running on null. Lowercasing lets
            // "ChineseSimplified" become "chinesesimplified" and match "chinese", and it leaves
            // the CJK keywords unchanged.
            var lang = (Lang ?? "").ToLowerInvariant();
            // A substring match catches both simplified and traditional folder names, for example
            // "ChineseTraditional" and "ChineseSimplified". This detector runs first in every
            // caller, so a name that would also match a later detector is treated as Chinese.
            return lang.Contains("chinese") || lang.Contains("china") || lang.Contains("中文") || lang.Contains("中国") || lang.Contains("简体") || lang.Contains("繁体");
        }
        private static bool IsJP()
        {
            // The same lowercase-and-substring approach as IsCN. For example, "Japanese" becomes
            // "japanese" and matches. It is only reached when IsCN returned false.
            var lang = (Lang ?? "").ToLowerInvariant();
            return lang.Contains("japanese") || lang.Contains("japan") || lang.Contains("日本") || lang.Contains("にほん") || lang.Contains("ニホン");
        }
        private static bool IsKO()
        {
            var lang = (Lang ?? "").ToLowerInvariant();
            // The keyword list also holds the Korean country name written in Chinese characters.
            // None of these keywords appears in the IsCN list, so such a name is not taken as
            // Chinese first.
            return lang.Contains("korean") || lang.Contains("korea") || lang.Contains("한국") || lang.Contains("韓國") || lang.Contains("韩国");
        }

        /// <summary>
        /// Verse's integer Rand.Range leaves out its upper bound, so the index falls in [0,
        /// Length). With three options it returns index 0, 1 or 2 with equal chance. Every caller
        /// in this class passes at least two options.
        /// </summary>
        private static string Pick(params string[] options) => options[Rand.Range(0, options.Length)];

        /// <summary>
        /// Label for the right-click menu entry that starts a steal on the named target.
        /// </summary>
        public static string FloatMenuSteal(string targetName)
        {
            if (IsCN()) return $"偷窃 {targetName}";
            if (IsJP()) return $"{targetName}から盗む";
            if (IsKO()) return $"{targetName} 훔치기";
            return $"Steal from {targetName}";
        }

        /// <summary>
        /// The hours value is shown with one decimal place: 3.04 prints as "3.0" and 0.06 as "0.1".
        /// Each language uses its own full-width or ASCII parentheses around the cooldown part.
        /// </summary>
        public static string FloatMenuStealCooldown(string targetName, float hours)
        {
            if (IsCN()) return $"偷窃 {targetName}（冷却中：{hours:F1}小时）";
            if (IsJP()) return $"{targetName}から盗む（クールダウン：{hours:F1}時間）";
            if (IsKO()) return $"{targetName} 훔치기（재사용 대기시간：{hours:F1}시간）";
            return $"Steal from {targetName} (Cooldown: {hours:F1}h)";
        }

        // 注意：数组本身是语言相关的，所以用属性而不是静态字段
        public static string[] CatchShouts
        {
            // Each read builds a new array, so a caller that changes its copy does not affect
            // later reads. The Chinese list has five entries and the others have four, so callers
            // should index by Length and not by a fixed count.
            get
            {
                if (IsCN()) return new[]
                {
                    "有小偷！",
                    "抓小偷啦！",
                    "站住！",
                    "别跑！",
                    "来人呐！"
                };
                if (IsJP()) return new[]
                {
                    "泥棒だ！",
                    "小偷を捕まえろ！",
                    "待て！",
                    "逃がすな！"
                };
                if (IsKO()) return new[]
                {
                    "도둑이다!",
                    "도둑을 잡아라!",
                    "서라!",
                    "도망치지 마!"
                };
                return new[]
                {
                    "Thief!",
                    "Stop, thief!",
                    "Halt!",
                    "Get them!"
                };
            }
        }

        /// <summary>
        /// Event text for a theft done during hostile conflict. Three phrasings per language, and
        /// one is chosen at random on each call.
        /// </summary>
        public static string StealthHostile(string thief, string target)
        {
            if (IsCN()) return Pick(
                $"{thief} 在冲突中顺手牵羊，从 {target} 身上摸走了东西。",
                $"{thief} 借着混乱的掩护，从 {target} 身上顺走了东西。",
                $"枪林弹雨之中，{thief} 还不忘从 {target} 身上捞点好处。"
            );
            if (IsJP()) return Pick(
                $"{thief}は戦闘の合間に{target}から物をすり抜けた。",
                $"{thief}は混乱の中で{target}からこっそり物を盗んだ。",
                $"銃撃戦のさなか、{thief}は{target}から利益を得ようとしていた。"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) 전투 중 {target}에게서 물건을 훔쳤다.",
                $"{thief}이(가) 혼란을 틈타 {target}에게서 물건을 훔쳤다.",
                $"총격전 속에서 {thief}이(가) {target}에게서 이득을 챙기고 있었다."
            );
            return Pick(
                $"{thief} swiped something from {target} amidst the conflict.",
                $"{thief} took advantage of the chaos to lift something from {target}.",
                $"Amidst the gunfire, {thief} still found time to profit from {target}."
            );
        }

        /// <summary>
        /// Fixed single-phrasing message. The stealth check is reported as passed automatically for
        /// an invisible thief.
        /// </summary>
        public static string StealthInvisible(string thief)
        {
            if (IsCN()) return $"{thief} 处于隐形状态，隐匿检定自动通过！";
            if (IsJP()) return $"{thief}は透明状態なので、隠密チェックは自動成功！";
            if (IsKO()) return $"{thief}이(가) 투명 상태입니다. 은신 판정 자동 통과!";
            return $"{thief} is invisible, stealth check auto-passes!";
        }

        /// <summary>
        /// Two phrasings per language, for a theft with nobody around to see it.
        /// </summary>
        public static string StealthNoWitness(string thief)
        {
            if (IsCN()) return Pick($"{thief} 偷窃时周围无人目击。", $"四下无人，{thief} 的动作没有引起任何注意。");
            if (IsJP()) return Pick($"{thief}の盗みは誰にも見られなかった。", $"周囲に誰もいない。{thief}の行動は誰の注意も引かなかった。");
            if (IsKO()) return Pick($"{thief}의 도둑질은 아묏도 목격하지 않았다.", $"주변에 아묏도 없었다. {thief}의 행동은 눈길 한 번 끌지 못했다.");
            return Pick($"{thief} stole something with no witnesses around.", $"No one was around. {thief}'s actions drew no attention at all.");
        }

        /// <summary>
        /// Only the thief's name and the witness count appear in the text. The count is written as
        /// a plain integer, so 3 gives "right under 3 witnesses". None of the variants ends with a
        /// period.
        /// </summary>
        public static string StealthPass(string thief, int witnesses, int roll, int prof, string bonusText, int total, int difficulty)
        {
            if (IsCN()) return Pick(
                $"{thief} 隐匿检定通过！在 {witnesses} 名目击者眼皮底下偷走了东西",
                $"{thief} 手法了得，在 {witnesses} 人注视下依然得手",
                $"{witnesses} 双眼睛盯着，{thief} 却如同幽灵般完成了偷窃"
            );
            if (IsJP()) return Pick(
                $"{thief}の隠密チェック成功！{witnesses}人の目の前で物を盗んだ",
                $"{thief}は見事な手並みを見せた。{witnesses}人の注目中でも成功した",
                $"{witnesses}人の目が光る中、{thief}は幽霊のように盗みを完了した"
            );
            if (IsKO()) return Pick(
                $"{thief} 은신 판정 통과! {witnesses}명의 목격자 앞에서 물건을 훔쳤다",
                $"{thief}의 솜씨가 대단했다. {witnesses}명이 지켜보는데도 성공했다",
                $"{witnesses}명의 눈앞에서 {thief}은(는) 유령처럼 훔치기를 완료했다"
            );
            return Pick(
                $"{thief} passed the stealth check! Stole something right under {witnesses} witnesses",
                $"{thief} showed masterful skill. Succeeded even with {witnesses} people watching",
                $"With {witnesses} pairs of eyes watching, {thief} completed the theft like a ghost"
            );
        }

        /// <summary>
        /// Used when a human witness spots the theft. The text says the thief was discovered
        /// outright, unlike the non-human variant below.
        /// </summary>
        public static string StealthFailHuman(string thief, string witness, int roll, int prof, string bonusText, int total, int difficulty)
        {
            if (IsCN()) return Pick(
                $"{thief} 偷窃时被 {witness} 发现了！",
                $"{witness} 猛然回头，目光直直地钉在 {thief} 身上——似乎被发现了。"
            );
            if (IsJP()) return Pick(
                $"{thief}の盗みは{witness}に見つかった！",
                $"{witness}はふと振り返り、鋭い視線が{thief}に突き刺さる——気づかれたようだ。"
            );
            if (IsKO()) return Pick(
                $"{thief}의 도둑질이 {witness}에게 발각되었다!",
                $"{witness}이(가) 갑자기 돌아보더니, 날카로운 시선이 {thief}에게 꽂혔다——발각된 것 같다."
            );
            return Pick(
                $"{thief} was caught stealing by {witness}!",
                $"{witness} suddenly turned around, their sharp gaze pinning {thief} — it seems they've been noticed."
            );
        }

        /// <summary>
        /// Used when the witness is not human. Both phrasings say the discovery went no further:
        /// nobody else noticed, or the witness made no sound.
        /// </summary>
        public static string StealthFailNonHuman(string thief, string witness, int roll, int prof, string bonusText, int total, int difficulty)
        {
            if (IsCN()) return Pick(
                $"{thief} 偷窃时被 {witness} 发现了，不过其他人似乎没注意到异样。",
                $"{witness} 嗅了嗅空气，疑惑地歪了歪头，但并未声张。"
            );
            if (IsJP()) return Pick(
                $"{thief}の盗みは{witness}に見つかったが、他の者は気づいていないようだ。",
                $"{witness}は空気を嗅ぎ、怪訝そうに首を傾げたが、声を上げなかった。"
            );
            if (IsKO()) return Pick(
                $"{thief}의 도둑질이 {witness}에게 발각되었지만, 다른 이들은 눈치채지 못한 것 같다.",
                $"{witness}이(가) 공기를 맡고 의아하게 고개를 갸웃거렸지만, 소리를 내지 않았다."
            );
            return Pick(
                $"{thief} was spotted by {witness}, but no one else seems to have noticed.",
                $"{witness} sniffed the air and tilted their head in confusion, but said nothing."
            );
        }

        /// <summary>
        /// Title of the item-selection window that names the target being robbed.
        /// </summary>
        public static string WindowTitle(string targetName)
        {
            if (IsCN()) return $"选择要从 {targetName} 身上偷的物品";
            if (IsJP()) return $"{targetName}から盗むアイテムを選択";
            if (IsKO()) return $"{targetName}에게서 훔칠 아이템 선택";
            return $"Choose item to steal from {targetName}";
        }

        /// <summary>
        /// The English text says "Proficiency", while the three CJK texts use wording for an
        /// agility bonus. The same integer is inserted unchanged in all four.
        /// </summary>
        public static string ProficiencyLabel(int prof)
        {
            if (IsCN()) return $"敏捷熟练项: {prof}";
            if (IsJP()) return $"敏捷ボーナス: {prof}";
            if (IsKO()) return $"민첩 보너스: {prof}";
            return $"Proficiency: {prof}";
        }

        /// <summary>
        /// Short tag in parentheses that marks a check rolled with advantage.
        /// </summary>
        public static string AdvantageLabel => IsCN() ? "(优势检定)" : IsJP() ? "(アドバンテージ)" : IsKO() ? "(우위 판정)" : "(Advantage)";

        /// <summary>
        /// Builds on GodThiefLabel with a leading " | " so it can be appended to an existing line:
        /// a bonus of 2 in English gives " | God Thief+2".
        /// </summary>
        public static string GodThiefBonus(int bonus) => $" | {GodThiefLabel}+{bonus}";
        public static string GodThiefLabel => IsCN() ? "神偷" : IsJP() ? "神盗" : IsKO() ? "신도" : "God Thief";

        /// <summary>
        /// Starts with two spaces and a pipe so it can be appended to another label, and shows the
        /// hours to one decimal place.
        /// </summary>
        public static string CooldownLabel(float hours) => IsCN() ? $"  |  冷却中：{hours:F1}小时" : IsJP() ? $"  |  クールダウン：{hours:F1}時間" : IsKO() ? $"  |  재사용 대기：{hours:F1}시간" : $"  |  Cooldown: {hours:F1}h";

        /// <summary>
        /// Placeholder text for a target that carries nothing that can be stolen.
        /// </summary>
        public static string NoItems => IsCN() ? "(目标没有携带物品)" : IsJP() ? "(対象はアイテムを持っていない)" : IsKO() ? "(대상이 아이템을 가지고 있지 않음)" : "(Target has no items)";

        /// <summary>
        /// Builds one line of item stats: value rounded to a whole number, mass to two decimals,
        /// the difficulty, an optional alert bonus and a success percentage. Both optional
        /// arguments have defaults, so a caller that omits them gets no alert text and "100%".
        /// </summary>
        public static string ItemDetail(float value, float mass, int difficulty, int alertBonus = 0, float chance = 1f)
        {
            // The alert suffix only appears for a positive bonus. A bonus of 4 gives "(+4)", while
            // 0 or a negative bonus gives nothing.
            var alertText = alertBonus > 0 ? $"(+{alertBonus})" : "";
            // The percentage is floored, not rounded: a chance of 0.876 gives "87%", and 0.999
            // gives "99%". The value is not clamped, so 1.5 would show "150%".
            var chanceText = $"{Mathf.FloorToInt(chance * 100f)}%";
            if (IsCN()) return $"价值:{value:F0} 重量:{mass:F2} 难度:{difficulty}{alertText} 概率:{chanceText}";
            if (IsJP()) return $"価値:{value:F0} 重量:{mass:F2} 難易度:{difficulty}{alertText} 確率:{chanceText}";
            if (IsKO()) return $"가치:{value:F0} 무게:{mass:F2} 난이도:{difficulty}{alertText} 확률:{chanceText}";
            return $"Value:{value:F0} Mass:{mass:F2} DC:{difficulty}{alertText} Chance:{chanceText}";
        }

        /// <summary>
        /// Confirm-button label in the item-selection window.
        /// </summary>
        public static string StealBtn => IsCN() ? "偷窃" : IsJP() ? "盗む" : IsKO() ? "훔치기" : "Steal";

        /// <summary>
        /// Shown when the chosen target can no longer be stolen from.
        /// </summary>
        public static string TargetUnavailable => IsCN() ? "目标已不可用。" : IsJP() ? "対象が利用できません。" : IsKO() ? "대상을 사용할 수 없습니다." : "Target is no longer available.";

        /// <summary>
        /// Full-sentence form of the cooldown notice, with the remaining hours to one decimal
        /// place, unlike the short CooldownLabel suffix.
        /// </summary>
        public static string CooldownActive(string thief, float hours)
        {
            if (IsCN()) return $"{thief} 偷窃冷却中，还需 {hours:F1} 小时。";
            if (IsJP()) return $"{thief}の盗みはクールダウン中です。残り{hours:F1}時間。";
            if (IsKO()) return $"{thief}의 도둑질이 재사용 대기 중입니다. 남은 시간 {hours:F1}시간.";
            return $"{thief} is on steal cooldown. {hours:F1} hours remaining.";
        }

        /// <summary>
        /// Three phrasings per language report a successful theft by naming the thief, the target
        /// and the stolen thing.
        /// </summary>
        public static string StealSuccess(string thief, string target, string thing, int roll, int prof, int total, int difficulty)
        {
            if (IsCN()) return Pick(
                $"偷窃成功！{thief} 从 {target} 身上偷走了 {thing}",
                $"{thief} 手法娴熟，{target} 浑然不觉地失去了 {thing}",
                $"{thing} 凭空消失——{thief} 的杰作，{target} 甚至没眨一下眼"
            );
            if (IsJP()) return Pick(
                $"盗み成功！{thief}は{target}から{thing}を盗んだ",
                $"{thief}は手際が良く、{target}は{thing}を失ったことに気づかなかった",
                $"{thing}が消えた——{thief}の傑作だ。{target}はまばたきもしなかった"
            );
            if (IsKO()) return Pick(
                $"훔치기 성공! {thief}이(가) {target}에게서 {thing}을(를) 훔쳤다",
                $"{thief}의 솜씨가 뛰어났다. {target}은(는) {thing}을(를) 잃은 줄도 몰랐다",
                $"{thing}이(가) 사라졌다——{thief}의 걸작. {target}은(는) 눈도 깜빡이지 않았다"
            );
            return Pick(
                $"Steal successful! {thief} stole {thing} from {target}",
                $"{thief} was deft, and {target} never noticed the loss of {thing}",
                $"{thing} vanished into thin air — a masterpiece by {thief}. {target} didn't even blink"
            );
        }

        /// <summary>
        /// Three phrasings per language, in which the target notices the attempt.
        /// </summary>
        public static string StealFail(string thief, string target, string thing, int roll, int prof, int total, int difficulty)
        {
            if (IsCN()) return Pick(
                $"偷窃失败！{thief} 试图偷窃 {target} 的 {thing} 时被发现了！",
                $"{thief} 的手刚碰到 {thing}，{target} 就猛地回过头来！",
                $"{thief} 伸手的瞬间，{target} 仿佛早有预感般转过身——失手了"
            );
            if (IsJP()) return Pick(
                $"盗み失敗！{thief}は{target}の{thing}を盗もうとして見つかった！",
                $"{thief}の手が{thing}に触れた瞬間、{target}が振り返った！",
                $"{thief}が手を伸ばした刹那、{target}は予感めいた動きで振り返った——失敗だ"
            );
            if (IsKO()) return Pick(
                $"훔치기 실패! {thief}이(가) {target}의 {thing}을(를) 훔치려다 발각되었다!",
                $"{thief}의 손이 {thing}에 닿는 순간, {target}이(가) 돌아보았다!",
                $"{thief}이(가) 손을 뻗는 순간, {target}은(는) 예감이라도 한 듯 돌아보았다——실패다"
            );
            return Pick(
                $"Steal failed! {thief} was caught trying to steal {thing} from {target}!",
                $"{thief}'s hand had barely touched {thing} when {target} whipped around!",
                $"The moment {thief} reached out, {target} turned as if sensing it — busted"
            );
        }

        /// <summary>
        /// Two phrasings per language saying that the stolen thing fell to the ground because the
        /// thief's inventory was full.
        /// </summary>
        public static string InventoryFullDrop(string thief, string thing)
        {
            if (IsCN()) return Pick(
                $"{thief} 的携带已满，{thing} 掉落在地上。",
                $"{thief} 揣不下更多东西了，{thing} 哐当一声掉在脚边。"
            );
            if (IsJP()) return Pick(
                $"{thief}の持ち物がいっぱいなので、{thing}が地面に落ちた。",
                $"{thief}はもう何も持てない。{thing}が足元に落ちた。"
            );
            if (IsKO()) return Pick(
                $"{thief}의 소지품이 가득 찼습니다. {thing}이(가) 바닥에 떨어졌습니다.",
                $"{thief}은(는) 더 이상 가질 수 없습니다. {thing}이(가) 발밑에 떨어졌습니다."
            );
            return Pick(
                $"{thief}'s inventory is full, {thing} dropped on the ground.",
                $"{thief} can't carry any more. {thing} clattered to the ground."
            );
        }

        /// <summary>
        /// Pick runs on every read of this property, so two reads can return different titles. A
        /// caller that needs the same title twice should read it once and keep the result.
        /// </summary>
        public static string CaughtTitle => IsCN() ? Pick("你被抓到了！", "现行犯！", "当场抓获！") : IsJP() ? Pick("見つかった！", "現行犯だ！", "現場で逮捕！") : IsKO() ? Pick("발각되었다!", "현행범!", "현장에서 체포!") : Pick("You've been caught!", "Caught red-handed!", "Busted on the spot!");

        /// <summary>
        /// Dialog body for a caught thief. The second phrasing quotes the witness speaking to the
        /// thief directly.
        /// </summary>
        public static string CaughtDesc(string thief, string witness, string thing)
        {
            // Only a null thing is replaced, with a generic noun in the chosen language. An empty
            // string is passed through as it is.
            var t = thing ?? (IsCN() ? "东西" : IsJP() ? "物" : IsKO() ? "물건" : "something");
            if (IsCN()) return Pick(
                $"{thief} 被 {witness} 发现偷了 {t}！",
                $"{witness} 指着 {thief} 的鼻子：「你手里拿的 {t} 是怎么回事？」"
            );
            if (IsJP()) return Pick(
                $"{thief}は{witness}に{t}を盗んだのを見つかった！",
                $"{witness}は{thief}の鼻先を指さした：「お前の手に持ってる{t}は何だ？」"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) {witness}에게 {t}을(를) 훔친 것이 발각되었다!",
                $"{witness}이(가) {thief}의 코앞을 가리키며: \"네 손에 든 {t}은 뭐야?\""
            );
            return Pick(
                $"{thief} was caught by {witness} stealing {t}!",
                $"{witness} pointed at {thief}'s nose: \"What's that {t} in your hand?\""
            );
        }

        /// <summary>
        /// Three button labels for the caught dialog. Each has a matching Tip and Hint property
        /// below.
        /// </summary>
        public static string BtnThreaten => IsCN() ? "威胁" : IsJP() ? "脅す" : IsKO() ? "협박" : "Threaten";
        public static string BtnDeceive => IsCN() ? "欺瞒" : IsJP() ? "欺く" : IsKO() ? "속이기" : "Deceive";
        public static string BtnReturn => IsCN() ? "归还" : IsJP() ? "返す" : IsKO() ? "반환" : "Return";

        /// <summary>
        /// A new random line is drawn on each read. To show the same words in the dialog and in the
        /// later MsgUsedThreaten log, read it once and pass that string as the tip argument.
        /// </summary>
        public static string TipThreaten => IsCN() ? Pick("如果你想拿回去，最好先考虑自己的小命。", "我劝你把刚才看到的一切烂在肚子里。", "你的记性似乎不太好，需要我帮你回忆一下吗？") : IsJP() ? Pick("返してもらいたいなら、まず自分の命を考えろ。", "さっき見たことを忘れることを勧める。", "記憶力が悪いようだな、思い出させてやろうか？") : IsKO() ? Pick("돌려받고 싶으면 목숨부터 생각해.", "방금 본 건 잊는 게 좋을 거야.", "기억력이 안 좋은 모양인데, 내가 상기시켜 줄까?") : Pick("You might want to watch your back.", "I'd advise you to forget what you just saw.", "Your memory seems faulty. Shall I help you remember?");
        /// <summary>
        /// The hint names the skills the option uses and is shown next to the button.
        /// </summary>
        public static string HintThreaten => IsCN() ? "（格斗+社交）" : IsJP() ? "（格闘+社交）" : IsKO() ? "(격투+사교)" : "(Melee+Social)";

        /// <summary>
        /// The spoken line for the deceive option is chosen at random on each read, the same way as
        /// TipThreaten.
        /// </summary>
        public static string TipDeceive => IsCN() ? Pick("我像是会耍滑头的人吗？", "这一定是误会，我以人格担保。", "你看错了，我只是路过而已。") : IsJP() ? Pick("私がそんな悪党に見えるか？", "誤解だ。私の人格を担保する。", "見間違いだ。私はただ通り過ぎただけだ。") : IsKO() ? Pick("내가 그런 사람으로 보여?", "오해야. 내 인격을 걸고 맹세해.", "착각이야. 난 그냥 지나가는 길이었어.") : Pick("Do I look like a thief to you?", "This is a misunderstanding, I swear on my honor.", "You must be seeing things. I was just passing by.");
        public static string HintDeceive => IsCN() ? "（社交）" : IsJP() ? "（社交）" : IsKO() ? "(사교)" : "(Social)";

        /// <summary>
        /// Lines for handing the item back, chosen at random on each read.
        /// </summary>
        public static string TipReturn => IsCN() ? Pick("我只是看看，这就把东西还给您。", "开个玩笑而已，别这么紧张嘛。", "我正好想还给您呢。") : IsJP() ? Pick("ただ見てただけです。すぐ返します。", "冗談ですよ。そんなに緊張しないで。", "ちょうど返そうと思ってたんです。") : IsKO() ? Pick("그냥 구경한 거예요. 지금 돌려드릴게요.", "장난이에요. 너무 긴장하지 마세요.", "마침 돌려드리려고 했어요.") : Pick("I was just looking. Here, take it back.", "Just a joke. Don't be so tense.", "I was just about to return it, actually.");
        /// <summary>
        /// Warns that picking Return means the thief loses the stolen item.
        /// </summary>
        public static string HintReturn => IsCN() ? "（失去赃物）" : IsJP() ? "（アイテム失う）" : IsKO() ? "(아이템 잃음)" : "(Lose item)";

        /// <summary>
        /// Two phrasings per language. The result string can be passed as the result argument of
        /// MsgUsedThreaten.
        /// </summary>
        public static string ThreatenSuccess(string thief, string witness, int roll, int bonus, int total)
        {
            if (IsCN()) return Pick(
                $"{thief} 成功威胁了 {witness}！",
                $"{witness} 在 {thief} 的注视下咽了口唾沫，识趣地闭上了嘴。"
            );
            if (IsJP()) return Pick(
                $"{thief}は{witness}を脅しに成功した！",
                $"{witness}は{thief}の視線に唾を飲み込み、賢明に黙った。"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) {witness}을(를) 협박하는 데 성공했다!",
                $"{witness}이(가) {thief}의 시선에 침을 꿀꺽 삼키고 현명하게 입을 닫았다."
            );
            return Pick(
                $"{thief} successfully threatened {witness}!",
                $"{witness} swallowed hard under {thief}'s gaze and wisely shut up."
            );
        }

        /// <summary>
        /// Two phrasings per language. In the second one the witness mocks the threat.
        /// </summary>
        public static string ThreatenFail(string thief, string witness, int roll, int bonus, int total)
        {
            if (IsCN()) return Pick(
                $"{thief} 威胁 {witness} 失败了！",
                $"{witness} 冷笑一声：「就凭你？」"
            );
            if (IsJP()) return Pick(
                $"{thief}は{witness}を脅すのに失敗した！",
                $"{witness}は冷笑した：「お前が？」"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) {witness}을(를) 협박하는 데 실패했다!",
                $"{witness}이(가) 비웃었다: \"너라고?\""
            );
            return Pick(
                $"{thief} failed to threaten {witness}!",
                $"{witness} sneered: \"You? Really?\""
            );
        }

        /// <summary>
        /// Follow-up text for a failed threat while the thief still holds the item, which is
        /// reported as returned.
        /// </summary>
        public static string ThreatenFailReturn(string thief, string thing)
        {
            if (IsCN()) return Pick($"{thief} 威胁失败，被迫归还了 {thing}。", $"{thief} 不情不愿地把 {thing} 交了出去。");
            if (IsJP()) return Pick($"{thief}は脅しに失敗し、{thing}を返させられた。", $"{thief}は渋々と{thing}を差し出した。");
            if (IsKO()) return Pick($"{thief}이(가) 협박에 실패하여 {thing}을(를) 반환당했다.", $"{thief}이(가) 마지못한 {thing}을(를) 남겼다.");
            return Pick($"{thief} failed the threat and was forced to return {thing}.", $"{thief} reluctantly handed over {thing}.");
        }

        /// <summary>
        /// Follow-up text for a failed threat when the item is already gone. The first phrasing
        /// states the extra -25 faction relation penalty, but that figure is only text here.
        /// </summary>
        public static string ThreatenFailNoItem(string thief)
        {
            if (IsCN()) return Pick($"{thief} 威胁失败且赃物已不在身上，派系关系额外 -25！", $"{thief} 两手空空，{thief} 的谎言当场被拆穿——关系雪上加冰！");
            if (IsJP()) return Pick($"{thief}は脅しに失敗し、赃物を持っていなかったため、派閥関係が追加で-25！", $"{thief}は手ぶらで、嘘がばれた——関係はさらに悪化した！");
            if (IsKO()) return Pick($"{thief}이(가) 협박에 실패했고 더 이상 장물이 없어 파벌 관계 추가 -25!", $"{thief}은(는) 빈손이었고, 거짓말이 탄로났다——관계가 더욱 악화되었다!");
            return Pick($"{thief} failed the threat and no longer has the item. Faction relations extra -25!", $"{thief} came up empty-handed, the lie exposed — relations froze over!");
        }

        /// <summary>
        /// Two phrasings per language. The second one quotes the witness doubting what they saw.
        /// </summary>
        public static string DeceiveSuccess(string thief, string witness, int roll, int social, int total)
        {
            if (IsCN()) return Pick(
                $"{thief} 成功骗过了 {witness}！",
                $"{witness} 挠了挠头：「可能是我看错了……」"
            );
            if (IsJP()) return Pick(
                $"{thief}は{witness}を欺くことに成功した！",
                $"{witness}は頭を掻いた：「見間違いだったのかも……」"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) {witness}을(를) 속이는 데 성공했다!",
                $"{witness}이(가) 머리를 긁적였다: \"착각이었나 보다……\""
            );
            return Pick(
                $"{thief} successfully deceived {witness}!",
                $"{witness} scratched their head: \"Maybe I was seeing things...\""
            );
        }

        /// <summary>
        /// Two phrasings per language for a deceive attempt the witness sees through.
        /// </summary>
        public static string DeceiveFail(string thief, string witness, int roll, int social, int total)
        {
            if (IsCN()) return Pick(
                $"{thief} 欺骗 {witness} 失败了！",
                $"{witness} 嗤之以鼻：「这种蹩脚的谎话也说得出口？」"
            );
            if (IsJP()) return Pick(
                $"{thief}は{witness}を欺くのに失敗した！",
                $"{witness}は鼻で笑った：「そんな下手な嘘が通ると思ったのか？」"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) {witness}을(를) 속이는 데 실패했다!",
                $"{witness}이(가) 콧방귀를 뀌었다: \"그런 엉터리 거짓말이 먹힐 줄 알았어?\""
            );
            return Pick(
                $"{thief} failed to deceive {witness}!",
                $"{witness} snorted: \"You thought that pathetic lie would work?\""
            );
        }

        /// <summary>
        /// Counterpart to ThreatenFailReturn for a failed deceive while the item is still held.
        /// </summary>
        public static string DeceiveFailReturn(string thief, string thing)
        {
            if (IsCN()) return Pick($"{thief} 被迫归还了 {thing}。", $"谎言被拆穿，{thief} 只能乖乖把 {thing} 交回去。");
            if (IsJP()) return Pick($"{thief}は{thing}を返させられた。", $"嘘がばれ、{thief}は{thing}を恭しく差し出した。");
            if (IsKO()) return Pick($"{thief}이(가) {thing}을(를) 반환당했다.", $"거짓말이 탄로나자 {thief}은(는) {thing}을(를) 얌전히 내밀었다.");
            return Pick($"{thief} was forced to return {thing}.", $"The lie exposed, {thief} meekly handed over {thing}.");
        }

        /// <summary>
        /// Counterpart to ThreatenFailNoItem for a failed deceive with the item gone. The first
        /// phrasing also states the extra -25 penalty.
        /// </summary>
        public static string DeceiveFailNoItem(string thief)
        {
            if (IsCN()) return Pick($"{thief} 欺骗失败且赃物已不在身上，派系关系额外 -25！", $"{thief} 的谎言漏洞百出，连赃物都拿不出来——罪加一等！");
            if (IsJP()) return Pick($"{thief}は欺くことに失敗し、赃物を持っていなかったため、派閥関係が追加で-25！", $"{thief}の嘘は穴だらけで、赃物も持っていない——罪は重なった！");
            if (IsKO()) return Pick($"{thief}이(가) 속이기에 실패했고 더 이상 장물이 없어 파벌 관계 추가 -25!", $"{thief}의 거짓말은 엉터리였고, 장물도 없었다——죄가 가중되었다!");
            return Pick($"{thief} failed to deceive and no longer has the item. Faction relations extra -25!", $"{thief}'s lie was full of holes, and the item was gone — the offense compounded!");
        }

        /// <summary>
        /// A null thing becomes a generic noun. Note that the English word here is "item", while
        /// CaughtDesc and FailedDesc use "something".
        /// </summary>
        public static string ReturnResult(string thief, string thing, string witness)
        {
            var t = thing ?? (IsCN() ? "物品" : IsJP() ? "物" : IsKO() ? "물건" : "item");
            if (IsCN()) return Pick($"{thief} 把 {t} 还给了 {witness}。", $"{thief} 恭恭敬敬地将 {t} 双手奉还。");
            if (IsJP()) return Pick($"{thief}は{t}を{witness}に返した。", $"{thief}は恭しく{t}を両手で{witness}に差し出した。");
            if (IsKO()) return Pick($"{thief}이(가) {t}을(를) {witness}에게 반환했다.", $"{thief}이(가) 공손하게 {t}을(를) 두 손으로 {witness}에게 건넸다.");
            return Pick($"{thief} returned {t} to {witness}.", $"{thief} respectfully presented {t} to {witness} with both hands.");
        }

        /// <summary>
        /// Pick runs on each read, like CaughtTitle, so a title shown twice should be read once and
        /// stored.
        /// </summary>
        public static string FailedTitle => IsCN() ? Pick("偷窃被发现了！", "失手了！", "当场抓包！") : IsJP() ? Pick("盗みが見つかった！", "失敗した！", "現場で捕まった！") : IsKO() ? Pick("도둑질이 발각되었다!", "실패했다!", "현장에서 잡혔다!") : Pick("The theft was discovered!", "Busted!", "Caught in the act!");

        /// <summary>
        /// Describes a failed theft. The optional witness argument decides who is named as the one
        /// who discovered it.
        /// </summary>
        public static string FailedDesc(string thief, string target, string thing, string witness = null)
        {
            var t = thing ?? (IsCN() ? "东西" : IsJP() ? "物" : IsKO() ? "물건" : "something");
            // With a witness, a third party catches the thief and speaks about the target's item.
            // Without one, the target is the one who grabs the thief and says "my" item. Passing
            // the target as the witness would produce the third-person wording.
            if (witness != null)
            {
                if (IsCN()) return Pick($"{thief} 试图偷窃 {target} 的 {t} 时被 {witness} 发现了！", $"{witness} 一把抓住了 {thief} 的手腕：「想偷 {target} 的 {t}？」");
                if (IsJP()) return Pick($"{thief}は{target}の{t}を盗もうとして{witness}に見つかった！", $"{witness}は{thief}の手首を掴んだ：「{target}の{t}を盗もうとしたのか？」");
                if (IsKO()) return Pick($"{thief}이(가) {target}의 {t}을(를) 훔치려다 {witness}에게 발각되었다!", $"{witness}이(가) {thief}의 손목을 잡았다: \"{target}의 {t}을(를) 훔치려고?\"");
                return Pick($"{thief} was caught trying to steal {t} from {target} by {witness}!", $"{witness} grabbed {thief}'s wrist: \"Were you trying to steal {target}'s {t}?\"");
            }
            if (IsCN()) return Pick($"{thief} 试图偷窃 {target} 的 {t} 时被发现了！", $"{target} 一把抓住了 {thief} 的手腕：「想偷我的 {t}？」");
            if (IsJP()) return Pick($"{thief}は{target}の{t}を盗もうとして見つかった！", $"{target}は{thief}の手首を掴んだ：「私の{t}を盗もうとしたのか？」");
            if (IsKO()) return Pick($"{thief}이(가) {target}의 {t}을(를) 훔치려다 발각되었다!", $"{target}이(가) {thief}의 손목을 잡았다: \"내 {t}을(를) 훔치려고?\"");
            return Pick($"{thief} was caught trying to steal {t} from {target}!", $"{target} grabbed {thief}'s wrist: \"Were you trying to steal my {t}?\"");
        }

        /// <summary>
        /// Labels for the three options after a theft is discovered. BtnThreatenFail returns the
        /// same words as BtnThreaten. The two differ only in the tip and hint that go with them.
        /// </summary>
        public static string BtnQuibble => IsCN() ? "狡辩" : IsJP() ? "言い訳" : IsKO() ? "변명" : "Quibble";
        public static string BtnThreatenFail => IsCN() ? "威胁" : IsJP() ? "脅す" : IsKO() ? "협박" : "Threaten";
        public static string BtnAdmit => IsCN() ? "直接承认" : IsJP() ? "素直に認める" : IsKO() ? "솔직히 인정" : "Admit";

        /// <summary>
        /// The spoken excuse is chosen at random on each read, and is meant to be passed as the tip
        /// argument of MsgChoseQuibble.
        /// </summary>
        public static string TipQuibble => IsCN() ? Pick("我像是会偷奸耍滑的人吗？", "一定是误会，我只是想帮你整理一下口袋。", "我怎么可能做这种事？你一定是看错了。") : IsJP() ? Pick("私がそんな悪党に見えるか？", "誤解です。ポケットを整理してあげようとしただけです。", "私がそんなことするわけない。見間違いです。") : IsKO() ? Pick("내가 그런 사람으로 보여?", "오해예요. 주머니를 정리해 드리려던 거예요.", "내가 그런 짓을 할 리가 없잖아. 착각이야.") : Pick("Do I look like a crook?", "It's a misunderstanding. I was just tidying your pocket.", "I would never do such a thing. You must be mistaken.");
        /// <summary>
        /// The hint shows the number 15 next to the skill it uses. That number is only text here.
        /// </summary>
        public static string HintQuibble => IsCN() ? "（社交 vs 15）" : IsJP() ? "（社交 vs 15）" : IsKO() ? "(사교 vs 15)" : "(Social vs 15)";

        /// <summary>
        /// Harsher threat lines than TipThreaten, drawn at random on each read.
        /// </summary>
        public static string TipThreatenFail => IsCN() ? Pick("你最好当做没看到，否则这里又会多不少尸体。", "我的记性很好，尤其是记住仇人的脸。", "转身离开，否则我保证你再也走不了路。") : IsJP() ? Pick("見なかったことにしろ。さもないと死体が増えるぞ。", "私の記憶力はいい。特に敵の顔は忘れない。", "歩きたければ今すぐ消えろ。さもないと、二度と歩けなくしてやる。") : IsKO() ? Pick("못 본 척하는 게 좋을 거야. 안 그러면 시체가 늘어날 테니까.", "내 기억력은 좋아. 특히 원수 얼굴은 잘 기억하지.", "지금 돌아서 떠나. 그렇지 않으면 다시는 걷지 못할 거야.") : Pick("You saw nothing. Or else.", "I have a good memory. Especially for enemy faces.", "Turn around and walk away. Or I guarantee you'll never walk again.");
        /// <summary>
        /// The hint shows the number 10 next to the skills it uses. That number is only text here.
        /// </summary>
        public static string HintThreatenFail => IsCN() ? "（格斗+社交 vs 10）" : IsJP() ? "（格闘+社交 vs 10）" : IsKO() ? "(격투+사교 vs 10)" : "(Melee+Social vs 10)";

        /// <summary>
        /// Confession lines, drawn at random on each read.
        /// </summary>
        public static string TipAdmit => IsCN() ? Pick("没错，就是我干的。", "既然被你发现了，那我也不装了。", "好吧，你赢了，是我偷的。") : IsJP() ? Pick("ああ、私だ。", "見つかった以上、隠す意味もない。", "仕方ない。お前の勝ちだ、私がやった。") : IsKO() ? Pick("맞아, 내가 한 거야.", "어차피 발각됐으니 숨길 이유도 없어.", "어쩔 수 없지. 네가 이겼어, 내가 한 거야.") : Pick("Yeah, I did it.", "Since I'm caught, no point hiding it.", "Alright, you win. I did it.");
        /// <summary>
        /// Shows the -25 relations cost as text only. The CJK versions use ASCII parentheses here,
        /// unlike the other hints.
        /// </summary>
        public static string HintAdmit => IsCN() ? "(-25关系)" : IsJP() ? "(-25関係)" : IsKO() ? "(-25 관계)" : "(-25 relations)";

        /// <summary>
        /// Two phrasings per language. The second one quotes the thief's excuse and the target's
        /// doubtful acceptance.
        /// </summary>
        public static string QuibbleSuccess(string thief, string target, int roll, int social, int total)
        {
            if (IsCN()) return Pick(
                $"{thief} 一脸无辜地糊弄了过去，{target} 居然信了！",
                $"「我只是帮你检查一下！」——{target} 将信将疑地点了点头。"
            );
            if (IsJP()) return Pick(
                $"{thief}はうまく言い訳して、{target}は信じてしまった！",
                $"「ただ確認してただけです！」——{target}は半信半疑で頷いた。"
            );
            if (IsKO()) return Pick(
                $"{thief}이(가) 능청스럽게 넘어갔고, {target}이(가) 믿었다!",
                $"\"그냥 확인해 본 거예요!\"——{target}이(가) 의심하면서도 고개를 끄덕였다."
            );
            return Pick(
                $"{thief} talked their way out of it, and {target} bought it!",
                $"\"I was just checking it for you!\" — {target} nodded, still doubtful."
            );
        }

        /// <summary>
        /// Two phrasings per language, both ending with the target angry.
        /// </summary>
        public static string QuibbleFail(string thief, string target, int roll, int social, int total)
        {
            if (IsCN()) return Pick(
                $"{thief} 的狡辩漏洞百出，{target} 怒不可遏！",
                $"「这种鬼话也想骗我？」{target} 的怒火彻底爆发了。"
            );
            if (IsJP()) return Pick(
                $"{thief}の言い訳は穴だらけで、{target}は激怒した！",
                $"「そんな嘘で私を騙せると思ったのか？」{target}の怒りは爆発した。"
            );
            if (IsKO()) return Pick(
                $"{thief}의 변명은 허술했고, {target}이(가) 분노했다!",
                $"\"그런 거짓말로 나를 속이려고?\" {target}의 분노가 폭발했다."
            );
            return Pick(
                $"{thief}'s excuses fell flat, and {target} is furious!",
                $"\"You thought that lie would fool me?\" {target}'s rage exploded."
            );
        }

        /// <summary>
        /// Only the Chinese branch picks between two phrasings. Japanese, Korean and English return
        /// one fixed sentence each time.
        /// </summary>
        public static string ThreatenFailSuccess(string thief, string target, int roll, int bonus, int total)
        {
            if (IsCN()) return Pick($"{target} 在 {thief} 的威压下退缩了。", $"{target} 的脸色变了变，最终选择了沉默。");
            if (IsJP()) return $"{target}は{thief}の威圧に怯んだ。";
            if (IsKO()) return $"{target}이(가) {thief}의 위협에 굴복했다.";
            return $"{target} backed down under {thief}'s threat.";
        }

        /// <summary>
        /// Like ThreatenFailSuccess, only the Chinese branch picks at random, and the other
        /// languages return one fixed sentence.
        /// </summary>
        public static string ThreatenFailFail(string thief, string target, int roll, int bonus, int total)
        {
            if (IsCN()) return Pick($"{target} 不吃这一套，{thief} 的威胁完全没用！", $"{target} 冷笑：「你以为我怕你？」");
            if (IsJP()) return $"{target}はひるまず、{thief}の脅しは全く効かなかった！";
            if (IsKO()) return $"{target}이(가) 굴복하지 않았고, {thief}의 협박은 전혀 통하지 않았다!";
            return $"{target} didn't back down — {thief}'s threat fell on deaf ears!";
        }

        /// <summary>
        /// Two phrasings per language in which the thief openly confesses.
        /// </summary>
        public static string AdmitResult(string thief, string target)
        {
            if (IsCN()) return Pick($"{thief} 干脆利落地承认了：「没错，就是我干的。」", $"{thief} 耸了耸肩：「反正都被你发现了，是我偷的。」");
            if (IsJP()) return Pick($"{thief}は素直に認めた：「ああ、私だ。」", $"{thief}は肩をすくめた：「どうせ見つかったんだ。私がやった。」");
            if (IsKO()) return Pick($"{thief}이(가) 솔직히 인정했다: \"맞아, 내가 한 거야.\"", $"{thief}이(가) 어깨를 으쓱했다: \"어차피 발각됐어. 내가 한 거야.\"");
            return Pick($"{thief} flat-out admitted it: \"Yeah, I did it.\"", $"{thief} shrugged: \"Well, you caught me. I did it.\"");
        }

        /// <summary>
        /// Joins the chosen option, the spoken tip and the outcome into one log line. With thief X,
        /// target Y, tip "T" and result "R", the English output is `X chose to quibble against Y:
        /// "T" → R`. Chinese and Japanese put the tip in corner brackets, and Korean and English
        /// use double quotes.
        /// </summary>
        public static string MsgChoseQuibble(string thief, string target, string tip, string result)
        {
            if (IsCN()) return $"{thief} 对 {target} 选择狡辩：「{tip}」→ {result}";
            if (IsJP()) return $"{thief}は{target}に言い訳を選択：「{tip}」→ {result}";
            if (IsKO()) return $"{thief}이(가) {target}에게 변명을 선택: \"{tip}\" → {result}";
            return $"{thief} chose to quibble against {target}: \"{tip}\" → {result}";
        }

        /// <summary>
        /// Same layout as MsgChoseQuibble, for the threaten option after discovery. It is usually
        /// paired with TipThreatenFail and a ThreatenFail* result.
        /// </summary>
        public static string MsgChoseThreatenFail(string thief, string target, string tip, string result)
        {
            if (IsCN()) return $"{thief} 对 {target} 选择威胁：「{tip}」→ {result}";
            if (IsJP()) return $"{thief}は{target}に脅しを選択：「{tip}」→ {result}";
            if (IsKO()) return $"{thief}이(가) {target}에게 위협을 선택: \"{tip}\" → {result}";
            return $"{thief} chose to threaten {target}: \"{tip}\" → {result}";
        }

        /// <summary>
        /// Same layout, for the admit option. It is usually paired with TipAdmit and AdmitResult.
        /// </summary>
        public static string MsgChoseAdmit(string thief, string target, string tip, string result)
        {
            if (IsCN()) return $"{thief} 对 {target} 选择直接承认：「{tip}」→ {result}";
            if (IsJP()) return $"{thief}は{target}に素直に認めるを選択：「{tip}」→ {result}";
            if (IsKO()) return $"{thief}이(가) {target}에게 솔직히 인정을 선택: \"{tip}\" → {result}";
            return $"{thief} chose to admit to {target}: \"{tip}\" → {result}";
        }

        /// <summary>
        /// Same layout, for the threaten option in the caught dialog. It is usually paired with
        /// TipThreaten and a Threaten* result.
        /// </summary>
        public static string MsgUsedThreaten(string thief, string target, string tip, string result)
        {
            if (IsCN()) return $"{thief} 对 {target} 使用威胁：「{tip}」→ {result}";
            if (IsJP()) return $"{thief}は{target}に脅しを使用：「{tip}」→ {result}";
            if (IsKO()) return $"{thief}이(가) {target}에게 위협을 사용: \"{tip}\" → {result}";
            return $"{thief} used threaten against {target}: \"{tip}\" → {result}";
        }

        /// <summary>
        /// Same layout, for the deceive option. It is usually paired with TipDeceive and a Deceive*
        /// result.
        /// </summary>
        public static string MsgUsedDeceive(string thief, string target, string tip, string result)
        {
            if (IsCN()) return $"{thief} 对 {target} 使用欺瞒：「{tip}」→ {result}";
            if (IsJP()) return $"{thief}は{target}に欺瞞を使用：「{tip}」→ {result}";
            if (IsKO()) return $"{thief}이(가) {target}에게 속임을 사용: \"{tip}\" → {result}";
            return $"{thief} used deceive against {target}: \"{tip}\" → {result}";
        }

        /// <summary>
        /// Same layout, for the return option. It is usually paired with TipReturn and
        /// ReturnResult.
        /// </summary>
        public static string MsgChoseReturn(string thief, string target, string tip, string result)
        {
            if (IsCN()) return $"{thief} 对 {target} 选择归还：「{tip}」→ {result}";
            if (IsJP()) return $"{thief}は{target}に返却を選択：「{tip}」→ {result}";
            if (IsKO()) return $"{thief}이(가) {target}에게 반환을 선택: \"{tip}\" → {result}";
            return $"{thief} chose to return to {target}: \"{tip}\" → {result}";
        }

        /// <summary>
        /// A victim notices that one named item is missing. The CJK texts put the item name in
        /// corner brackets.
        /// </summary>
        public static string ItemLostNotice(string target, string item)
        {
            if (IsCN()) return $"{target} 发现「{item}」不见了，正在东张西望。";
            if (IsJP()) return $"{target}は「{item}」が消えたことに気づき、あたりを見回している。";
            if (IsKO()) return $"{target}이(가) 「{item}」이(가) 사라진 것을 발견하고 주위를 살피고 있다.";
            return $"{target} noticed their {item} is gone and is looking around.";
        }

        /// <summary>
        /// Like ItemLostNotice, but gives a count of missing items instead of an item name.
        /// </summary>
        public static string ItemLostNoticeMultiple(string target, int count)
        {
            if (IsCN()) return $"{target} 发现丢了 {count} 件东西，正在东张西望。";
            if (IsJP()) return $"{target}は{count}個のアイテムがなくなったことに気づき、あたりを見回している。";
            if (IsKO()) return $"{target}이(가) {count}개의 물건이 사라진 것을 발견하고 주위를 살피고 있다.";
            return $"{target} noticed {count} items are missing and is looking around.";
        }

        /// <summary>
        /// Like ItemLostNotice, but vaguer: the owner only senses that something is gone, without
        /// naming it.
        /// </summary>
        public static string ItemLostNoticeAnimal(string owner)
        {
            if (IsCN()) return $"{owner} 发觉似乎有东西不见了，正在东张西望。";
            if (IsJP()) return $"{owner}は何かがなくなったように感じ、あたりを見回している。";
            if (IsKO()) return $"{owner}은(는) 뭔가 없어진 것 같다고 느끼며 주위를 살피고 있다.";
            return $"{owner} senses something is missing and is looking around.";
        }

        /// <summary>
        /// Like ItemLostNoticeMultipleAnimal's single-item form, but with a count of missing items.
        /// </summary>
        public static string ItemLostNoticeMultipleAnimal(string owner, int count)
        {
            if (IsCN()) return $"{owner} 发觉似乎丢了 {count} 件东西，正在东张西望。";
            if (IsJP()) return $"{owner}は{count}個の物がなくなったように感じ、あたりを見回している。";
            if (IsKO()) return $"{owner}은(는) {count}개의 물건이 없어진 것 같다고 느끼며 주위를 살피고 있다.";
            return $"{owner} senses {count} items are missing and is looking around.";
        }

        /// <summary>
        /// These are methods, not properties. SomeItem returns the same generic noun that
        /// CaughtDesc and FailedDesc use when the thing is null.
        /// </summary>
        public static string MultipleItems() => IsCN() ? "多件物品" : IsJP() ? "複数のアイテム" : IsKO() ? "여러 물건" : "multiple items";
        public static string SomeItem() => IsCN() ? "东西" : IsJP() ? "物" : IsKO() ? "물건" : "something";

        /// <summary>
        /// Short shout that names the spotted thief. Only the thief's name appears in the text.
        /// </summary>
        public static string LookAroundSpotThief(string watcher, string thief)
        {
            if (IsCN()) return $"站住！{thief}！";
            if (IsJP()) return $"待て！{thief}！";
            if (IsKO()) return $"서라! {thief}!";
            return $"Stop! {thief}!";
        }

        /// <summary>
        /// Narration sentence that names both the watcher and the thief.
        /// </summary>
        public static string LookAroundFoundThief(string watcher, string thief)
        {
            if (IsCN()) return $"{watcher} 发现了鬼鬼祟祟的 {thief}！";
            if (IsJP()) return $"{watcher}はこそこそしている{thief}を見つけた！";
            if (IsKO()) return $"{watcher}이(가) 슬금슬금 기어다니는 {thief}를 발견했다!";
            return $"{watcher} spotted the sneaky {thief}!";
        }

        /// <summary>
        /// Builds the five closing remarks for the detected language and draws one of them with a
        /// single Pick call.
        /// </summary>
        public static string LookAroundEnd()
        {
            string[] opts;
            if (IsCN()) opts = new[]{"也许是掉在路上了...", "真倒霉.....", "奇怪，明明放在这里的...", "遭贼了？", "谁干的？"};
            else if (IsJP()) opts = new[]{"道に落としたのかも...", "最悪だ...", "変だ、確かにここに置いたのに...", "泥棒に入られた？", "誰がやった？"};
            else if (IsKO()) opts = new[]{"길에 떨어뜨렸나...", "재수없네...", "이상하다, 분명 여기 뒀는데...", "도둑맞았나?", "누가 한 거지?"};
            else opts = new[]{"Maybe I dropped it on the road...", "What bad luck...", "Strange, I clearly left it here...", "Robbed?", "Who did this?"};
            return Pick(opts);
        }

        /// <summary>
        /// Three phrasings per language in which someone searches near an animal for a missing
        /// item.
        /// </summary>
        public static string AnimalInvestigate(string investigator, string animal)
        {
            if (IsCN()) return Pick(
                $"{investigator} 走过来检查 {animal} 身边：「你有看到那玩意吗？」",
                $"{investigator} 在 {animal} 附近四处张望：「是不是掉在路上了？」",
                $"{investigator} 低头在 {animal} 脚边翻找着什么东西……"
            );
            if (IsJP()) return Pick(
                $"{investigator}は{animal}の周りを調べた：「あれを見なかったか？」",
                $"{investigator}は{animal}の近くを見回した：「道に落ちたのかもしれない」",
                $"{investigator}は{animal}の足元を探している……"
            );
            if (IsKO()) return Pick(
                $"{investigator}이(가) {animal} 주변을 살폈다: \"저걸 본 적 있어?\"",
                $"{investigator}이(가) {animal} 근처를 둘러보았다: \"길에 떨어진 건가?\"",
                $"{investigator}이(가) {animal} 발밑을 뒤지고 있다……"
            );
            return Pick(
                $"{investigator} came to check around {animal}: \"Have you seen that thing?\"",
                $"{investigator} looked around {animal}: \"Did it fall on the road?\"",
                $"{investigator} is rummaging around {animal}'s feet..."
            );
        }

        // Settings UI
        public static string SettingsCategory => IsCN() ? "偷窃系统" : IsJP() ? "盗みシステム" : IsKO() ? "훔치기 시스템" : "Steal System";
        /// <summary>
        /// Labels and descriptions for the mod settings panel. Like the rest of the class, they are
        /// recomputed in the current language on each read.
        /// </summary>
        public static string SettingsDifficultyLabel => IsCN() ? "偷窃难度系数" : IsJP() ? "盗み難易度係数" : IsKO() ? "훔치기 난이도 계수" : "Steal Difficulty Multiplier";
        public static string SettingsDifficultyDesc => IsCN() ? "影响偷窃难度的倍率。低=容易，高=困难。" : IsJP() ? "盗みの難易度に影響する倍率。低=簡単、高=困難。" : IsKO() ? "훔치기 난이도에 영향을 주는 배율. 낮음=쉬움, 높음=어려움." : "Affects the difficulty multiplier. Low=easy, High=hard.";
        /// <summary>
        /// Returns three entries in a fixed order (low ×1, medium ×2, high ×3), so an index into it
        /// can serve as the setting value. The Chinese and Japanese arrays hold the same strings,
        /// and each read builds a new array.
        /// </summary>
        public static string[] SettingsDifficultyOptions => IsCN() ? new[]{"低 (×1)", "中 (×2)", "高 (×3)"} : IsJP() ? new[]{"低 (×1)", "中 (×2)", "高 (×3)"} : IsKO() ? new[]{"낮음 (×1)", "중 (×2)", "높음 (×3)"} : new[]{"Low (×1)", "Medium (×2)", "High (×3)"};
        /// <summary>
        /// The range 1~20 and the cap of 20 appear here only as text.
        /// </summary>
        public static string SettingsCapLabel => IsCN() ? "启用难度上限 (1~20)" : IsJP() ? "難易度上限を有効にする (1~20)" : IsKO() ? "난이도 상한 활성화 (1~20)" : "Enable difficulty cap (1~20)";
        public static string SettingsCapDesc => IsCN() ? "开启时难度最高为20，关闭时无上限。" : IsJP() ? "有効時は難易度最大20、無効時は上限なし。" : IsKO() ? "활성화 시 난이도 최대 20, 비활성화 시 상한 없음." : "When on, difficulty caps at 20. When off, uncapped.";
        public static string SettingsEquipLabel => IsCN() ? "允许偷窃装备与衣物" : IsJP() ? "装備と衣服を盗むことを許可" : IsKO() ? "장비와 의류 훔치기 허용" : "Allow stealing equipment and apparel";
        /// <summary>
        /// Says that with the option off, only carried inventory items can be stolen, not worn
        /// equipment or apparel.
        /// </summary>
        public static string SettingsEquipDesc => IsCN() ? "关闭时只能偷窃目标携带的物品。" : IsJP() ? "無効時は対象の持ち物だけ盗める。" : IsKO() ? "비활성화 시 대상이 소지한 물걸만 훔칠 수 있음." : "When off, can only steal items from inventory.";
    }
}
