/*
 * Plays the game's audio from clips that Unity loads out of Resources folders: one set for the
 * current screen, an optional pipes set, a general set, and separately loaded background or party
 * music. The public static strings are clip names. Each play method looks a name up by exact match
 * in one or more of the loaded arrays and plays the clip on one of five AudioSource components
 * attached to this object. Initialize must run before anything else, because it creates those
 * sources and loads the general clips. PrepareAudioForScreen then swaps the per-screen array
 * whenever the screen changes. Pause and Continue methods share bool flags so that only sources
 * this class paused get resumed, and every play path first checks the player's soundsEnabled
 * setting and scales volume by the player's volume values.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Clip names and playback for the whole game, reached through the inherited singleton access point
/// rather than by construction.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// A protected constructor means no code outside this class hierarchy can create an instance
    /// with new.
    /// </summary>
    protected AudioManager() { }

    // ---------------- SOUNDS -----------------
    //General
    public static string Sound_general_popin = "popin";
    public static string Sound_general_popout = "popout";
    public static string Sound_general_button_click = "button_click";
    public static string Sound_general_camera_sound = "camera_sound";
    public static string Sound_general_hero_walk = "hero_walk";

    //Screen1
    public static string Sound_s1_heroIdle1 = "heroIdle1";
    public static string Sound_s1_banana = "banana";
    public static string Sound_s1_heroOut = "heroOut";
    public static string Sound_s1_heroRed = "heroRed";
    public static string Sound_s1_heroWork = "heroWork";
    public static string Sound_s1_redOut = "redOut";

    //Screen2
    public static string Sound_s2_open = "open";
    public static string Sound_s2_cap = "cap";
    public static string Sound_s2_fly = "fly";
    public static string Sound_s2_tap = "tap";
    public static string Sound_s2_tap_water = "tap_water";
    public static string Sound_s2_walk_01 = "walk_01";
    public static string Sound_s2_walk_02 = "walk_02";

    //Screen3
    public static string Sound_s3_alarm = "alarm";
    public static string Sound_s3_boss_hair = "boss_hair";
    public static string Sound_s3_hero_walk = "hero_walk";

    /// <summary>
    /// The hero_boss_ entries are still plain names inside the Screen3 folder; lookup is a flat
    /// exact match on the clip name, so any grouping in the prefix has no effect on how a clip is
    /// found.
    /// </summary>
    public static string Sound_s3_boss_walkToButton = "boss_walkToButton";
    public static string Sound_s3_hero_boss_bossShout = "hero_boss_bossShout";
    public static string Sound_s3_hero_boss_breakWithHammer = "hero_boss_breakWithHammer";
    public static string Sound_s3_hero_boss_breakWithToy = "hero_boss_breakWithToy";
    public static string Sound_s3_hero_boss_goBoss = "hero_boss_goBoss";
    public static string Sound_s3_hero_boss_idleToHide = "hero_boss_idleToHide";
    public static string Sound_s3_hero_boss_open = "hero_boss_open";
    public static string Sound_s3_hero_boss_pressOnButton = "hero_boss_pressOnButton";
    public static string Sound_s3_hero_boss_switch = "hero_boss_switch";
    public static string Sound_s3_hero_boss_takeBroom = "hero_boss_takeBroom";
    public static string Sound_s3_hero_boss_takeHammer = "hero_boss_takeHammer";
    public static string Sound_s3_hero_break = "hero_break";
    public static string Sound_s3_hero_kick = "hero_kick";
    public static string Sound_s3_hero_open = "hero_open";
    public static string Sound_s3_hero_open2 = "hero_open2";
    public static string Sound_s3_hero_takeToy = "hero_takeToy";
    public static string Sound_s3_hero_walk1 = "hero_walk1";
    public static string Sound_s3_hero_walkOut1 = "hero_walkOut1";
    public static string Sound_s3_hero_walkOut2 = "hero_walkOut2";
    public static string Sound_s3_hero_walkOut3 = "hero_walkOut3";
    public static string Sound_s3_man_hammer = "man_hammer";
    public static string Sound_s3_man_toy = "man_toy";
    public static string Sound_s3_music_part3 = "music_part3";
    public static string Sound_s3_pinyata_open = "pinyata_open";
    public static string Sound_s3_water = "water";

    //Screen4
    public static string Sound_s4_elevator1 = "elevator1";
    public static string Sound_s4_enterElevator = "enterElevator";
    public static string Sound_s4_finish_bells = "finish_bells";
    public static string Sound_s4_finish_elevator = "finish_elevator";
    public static string Sound_s4_game_click = "game_click";
    public static string Sound_s4_goGame = "goGame";
    public static string Sound_s4_goStairs = "goStairs";
    public static string Sound_s4_noStairs = "noStairs";
    public static string Sound_s4_open = "open";
    public static string Sound_s4_outElevator = "outElevator";
    public static string Sound_s4_blast = "blast";

    //Screen5
    public static string Sound_s5_takeFly = "takeFly";
    public static string Sound_s5_floor2_intro = "floor2_intro";
    public static string Sound_s5_takeLight = "takeLight";
    public static string Sound_s5_piece_move1 = "piece_move1";
    public static string Sound_s5_piece_move2 = "piece_move2";
    public static string Sound_s5_up_down = "up_down";
    public static string Sound_s5_finish = "finish";
    public static string Sound_s5_safe_up = "safe_up";
    public static string Sound_s5_safe_Out = "safe_Out";
    public static string Sound_s5_safe_open = "safe_open";
    public static string Sound_s5_safe_finish = "safe_finish";
    public static string Sound_s5_safe_fail = "safe_fail";
    public static string Sound_s5_button = "button";
    public static string Sound_s5_makeFire = "makeFire";
    public static string Sound_s5_makeLove = "makeLove";
    public static string Sound_s5_noPepper = "noPepper";
    public static string Sound_s5_goCoffee = "goCoffee";
    public static string Sound_s5_goIdle = "goIdle";
    public static string Sound_s5_pushFire = "pushFire";
    public static string Sound_s5_push_fire_2 = "push_fire_2";
    public static string Sound_s5_pushLove = "pushLove";
    public static string Sound_s5_takePepper = "takePepper";
    public static string Sound_s5_take = "take";
    public static string Sound_s5_fly = "fly";
    /// <summary>
    /// Field names and values differ here: the field suffix is fly_game_up but the clip looked up
    /// is named just "up".
    /// </summary>
    public static string Sound_s5_fly_game_up = "up";
    public static string Sound_s5_fly_game_ambiant = "fly_ambiant";
    public static string Sound_s5_fly_game_try = "try";
    public static string Sound_s5_fly_game_catch = "catch";
    public static string Sound_s5_pic_code_up = "pic_code_up";
    public static string Sound_s5_pic_code_down = "pic_code_down";

    //Screen6
    public static string Sound_s6_hero_takeWorm = "hero_takeWorm";
    public static string Sound_s6_book_book_up = "book_book_up";
    public static string Sound_s6_book_down = "book_down";
    public static string Sound_s6_book_turnPaper = "book_turnPaper";
    public static string Sound_s6_board_boardSwitch = "board_boardSwitch";
    public static string Sound_s6_bunny_bunny_worm = "bunny_bunny_worm";
    public static string Sound_s6_candy_takeCandy = "candy_takeCandy";
    public static string Sound_s6_carrot_fly = "carrot_fly";
    public static string Sound_s6_fan_fan_1 = "fan_fan_1";
    public static string Sound_s6_fan_fan_2 = "fan_fan_2";
    public static string Sound_s6_fan_fan_3 = "fan_fan_3";
    public static string Sound_s6_fan_fan_stop = "fan_fan_stop";
    public static string Sound_s6_hero_back = "hero_back";
    public static string Sound_s6_hero_fanNo = "hero_fanNo";
    public static string Sound_s6_hero_flyOut = "hero_flyOut";
    public static string Sound_s6_hero_lightNo = "hero_lightNo";
    public static string Sound_s6_hero_openFan = "hero_openFan";
    public static string Sound_s6_hero_openLight = "hero_openLight";
    public static string Sound_s6_hero_out_out2 = "hero_out_out2";
    public static string Sound_s6_hero_putLight = "hero_putLight";
    public static string Sound_s6_hero_startFan = "hero_startFan";
    public static string Sound_s6_hero_takeBird = "hero_takeBird";
    public static string Sound_s6_hero_under = "hero_under";
    public static string Sound_s6_leaf_takeLeaf = "leaf_takeLeaf";
    public static string Sound_s6_pan_takePen = "pan_takePen";
    public static string Sound_s6_pig_fire_2 = "pig_fire_2";
    public static string Sound_s6_pig_love_1 = "pig_love_1";
    public static string Sound_s6_pineApple_fire = "pineApple_fire";
    public static string Sound_s6_pineApple_fly = "pineApple_fly";
    public static string Sound_s6_pineApple_love = "pineApple_love";
    public static string Sound_s6_carrot_Up = "carrot_Up";
    public static string Sound_s6_party_music_start = "party_music_start";

    //Screen7
    public static string Sound_s7_red = "toilet_red";
    public static string Sound_s7_knock = "toilet_ani_p1_knock";
    public static string Sound_s7_knock_and_open = "toilet_ani_p1_kncok2";
    public static string Sound_s7_open_toilet_b = "toilet_ani_p2_toliet_B_open";
    public static string Sound_s7_toilet_flush_empty = "toilet_ani_p2_flash_empty";
    public static string Sound_s7_flush_water = "toilet_ani_p2_flash_again_without_take";
    public static string Sound_s7_walk_and_flush = "toilet_ani_p2_walk_flash";
    public static string Sound_s7_throw_paper = "toilet_ani_p1_paper";
    public static string Sound_s7_riddle2 = "toilet_ani_p1_riddle_2nd_version";
    public static string Sound_s7_riddle1 = "toilet_ani_p1_riddle";
    public static string Sound_s7_riddle_win = "toilet_ani_p1_win";
    public static string Sound_s7_riddle_wrong = "toilet_ani_p1_wrong";
    public static string Sound_s7_take_screw = "toilet_ani_p2_take";
    public static string Sound_s7_hero_walk = "hero_walk";
    public static string Sound_s7_vx4 = "toilet_ani_p1_vx4";

    //Screen8
    public static string Sound_s8_red = "pipes_room_red_out";
    public static string Sound_s8_open_try = "pipes_room_open_try";
    public static string Sound_s8_open_screw = "pipes_room_open_screw";
    public static string Sound_s8_open_water = "pipes_room_open_pipe";
    public static string Sound_s8_back_to_room = "pipes_room_back_to_room";
    public static string Sound_s8_open_enter = "pipes_room_open_enter";
    public static string Sound_s8_hero_walk = "hero_walk";

    /// <summary>
    /// Pipes names, matched against the array PreparePipesAudio loads from the "Pipes" folder.
    /// PlaySound, PlaySound2 and PlaySound3 fall back to that array only after the per-screen
    /// search fails, and only while it is loaded.
    /// </summary>
    public static string Sound_pipes_crawl_loop = "CrawlingInPipes_Loop";
    public static string Sound_pipes_red = "p2_in_red_fly";
    public static string Sound_pipes_wheel_in = "pipes4_weel_in";
    public static string Sound_pipes_need_wheel = "pipes4_need_weel";
    public static string Sound_pipes_wheel_popup = "pipes4_weel_PopUp";
    public static string Sound_pipes_open_gate = "pipes4_gate_open_in_sync";
    public static string Sound_pipes_wheel_turn = "pipes4_weel_turn";
    public static string Sound_pipes_wheel_popout = "pipes4_weel_turn_popup_close";
    /// <summary>
    /// Sound_pipes_land and Sound_pipes_grab_after_jump differ: one includes a suffix in its value
    /// and the other is the bare name, so they refer to separate clips.
    /// </summary>
    public static string Sound_pipes_land = "pipes_land-01";
    public static string Sound_pipes_jump = "pipes_jump1";
    public static string Sound_pipes_walk_and_jump = "pipes_walk_and_jump";
    public static string Sound_pipes_slide = "pipes_slide";
    public static string Sound_pipes_grab_after_jump = "pipes_land";
    public static string Sound_pipes_jump_and_hang = "pipes_jump_and_hang_on_side";
    public static string Sound_pipes_toilet_take = "pipes_toliet_take";

    //Screen27
    public static string Sound_s27_hero_walk = "hero_walk";
    public static string Sound_s27_coin1 = "forest_1_coin1";
    public static string Sound_s27_coin2 = "forest_1_coin2";
    public static string Sound_s27_owl_idleA = "forest_1_idleA";
    public static string Sound_s27_idleD = "forest_1_idleD";
    public static string Sound_s27_hero_enter = "forest_1_enter";
    public static string Sound_s27_take_coin = "forest_1_take_coin";

    //Screen28
    public static string Sound_s28_hero_walk = "hero_walk";
    public static string Sound_s28_tv1 = "forest_2_tv1";
    public static string Sound_s28_tv2 = "forest_2_tv2";
    public static string Sound_s28_tv3 = "forest_2_tv3";
    public static string Sound_s28_swing1 = "forest_2_swing1";
    public static string Sound_s28_swing2 = "forest_2_swing2";
    public static string Sound_s28_swing3 = "forest_2_swing3";
    public static string Sound_s28_swing4 = "forest_2_swing4";
    public static string Sound_s28_swing5 = "forest_2_swing5";
    public static string Sound_s28_swing6 = "forest_2_swing6";
    public static string Sound_s28_string = "forest_2_string";
    public static string Sound_s28_spoon1 = "forest_2_spoon1";
    public static string Sound_s28_spoon2 = "forest_2_spoon2";

    //Screen29
    public static string Sound_s29_hero_walk = "hero_walk";
    public static string Sound_s29_game_pop = "forest_3_game_pop";
    public static string Sound_s29_pop_down = "forest_3_pop_down";
    public static string Sound_s29_win = "forest_3_win";
    public static string Sound_s29_level_end = "forest_3_InGameSounds_LevelEnd";
    public static string Sound_s29_restart_level = "forest_3_InGameSounds_RestartLevel";
    public static string Sound_s29_bulb_on = "forest_3_InGameSounds_LightBulbOn-ForEachOne";
    public static string Sound_s29_in_game_select = "forest_3_InGameSounds_SelectOne";
    public static string Sound_s29_lights_win = "forest_3_InGameSounds_LightsWinSequence-01";

    //Screen30
    public static string Sound_s30_hero_walk = "hero_walk";
    public static string Sound_s30_out_bush = "forest_4_man_OutFromBush";
    public static string Sound_s30_out_bush_press = "forest_4_man_OutFromBush_Press";
    public static string Sound_s30_out_tree = "forest_4_man_OutFromTree";
    public static string Sound_s30_out_tree_press = "forest_4_man_OutFromTree_Press";
    public static string Sound_s30_take_remote = "forest_4_take_remote";

    //Screen31
    public static string Sound_s31_hero_walk = "hero_walk";
    public static string Sound_s31_take_coin = "forest_5_piece_take";
    public static string Sound_s31_dig_spoon = "forest_5_dig_spoon";
    public static string Sound_s31_take_scissors = "forest_5_dig_scissors";
    public static string Sound_s31_dig_no_spoon = "forest_5_dig_NoSpoon";

    //Screen32
    public static string Sound_s32_hero_walk = "hero_walk";
    public static string Sound_s32_ask_red = "forest_6_ask_red";
    public static string Sound_s32_ai_move = "forest_6_game_AI_turn_move";
    public static string Sound_s32_ai_line = "forest_6_game_AIMakeAFullLine";
    public static string Sound_s32_game_close = "forest_6_game_GameClose";
    public static string Sound_s32_player_line = "forest_6_game_PlayerMakeAFullLine";
    public static string Sound_s32_game_start = "forest_6_game_starts_and_tutorial";
    public static string Sound_s32_give = "forest_6_give";
    public static string Sound_s32_lose = "forest_6_lose";
    public static string Sound_s32_out = "forest_6_out";
    public static string Sound_s32_red_enter = "forest_6_red_enter";
    public static string Sound_s32_win = "forest_6_win";

    //Screen33
    public static string Sound_s33_hero_walk = "hero_walk";

    //Screen34
    public static string Sound_s34_hero_walk = "hero_walk";
    public static string Sound_s34_red = "forest_8_red_flower";
    public static string Sound_s34_take_flower = "forest_8_flower";

    //Screen35
    public static string Sound_s35_cable = "Island_1_cable";
    public static string Sound_s35_fishing1 = "Island_1_fishing1";
    public static string Sound_s35_fishing2 = "Island_1_fishing2";
    public static string Sound_s35_goFish1 = "Island_1_go_fish1";
    public static string Sound_s35_goWater1 = "Island_1_go_water1";
    public static string Sound_s35_goWater2 = "Island_1_go_water2";
    public static string Sound_s35_open = "Island_1_open";
    public static string Sound_s35_take_1_fish = "Island_1_take1_fish";
    public static string Sound_s35_take_2_fish = "Island_1_take2_fish";
    public static string Sound_s35_takeCable = "Island_1_take_cable";
    public static string Sound_s35_takeFish1 = "Island_1_take_fish1";
    public static string Sound_s35_takeFish2 = "Island_1_take_fish2";
    public static string Sound_s35_waterIdle = "Island_1_water_idle1";
    /// <summary>
    /// Values may contain spaces and hyphens; GetSound compares the whole string, so these must
    /// match asset names that contain the same spaces.
    /// </summary>
    public static string Sound_s35_memoryGameFailedPair = "Ref- Memory - 1 failed"; 
    public static string Sound_s35_memoryGameWonPair = "Ref- Memory - 1 pair"; 
    public static string Sound_s35_memoryGameFailed = "Ref- Memory - Failed the game"; 
    public static string Sound_s35_memoryGameOpen = "Ref- Memory - Open game"; 
    public static string Sound_s35_memoryGameWon = "Ref- Memory - won the game";
    public static string Sound_s35_idle1_idle2 = "Island_1_idle1_idle2";
    public static string Sound_s35_idle1_out = "Island_1_idle1_out";
    public static string Sound_s35_idle2_idle1 = "Island_1_idle2_idle1";

    //Screen36
    public static string Sound_s36_cassete_out = "Island_02_p1 - cassete out";
    public static string Sound_s36_fishFeedLoop = "Island_02_p1 - fish_feed loop - better sync";
    public static string Sound_s36_shark_back_no_tv = "Island_02_p1_shark_back_no_tv";
    public static string Sound_s36_shark_back_tv = "Island_02_p1_shark_back_tv";
    public static string Sound_s36_pickup_eye = "Island_02_p1_pickUp_eye";
    public static string Sound_s36_shark_mad = "Island_02_p1_shark_mad";
    public static string Sound_s36_take_phone = "Island_02_p1_take_phone";
    public static string Sound_s36_take_tv = "Island_02_p1_take_tv";
    public static string Sound_s36_vcr_empty = "Island_02_p1_vcr_empty";
    public static string Sound_s36_fishin1 = "Island_02_p2_fish_in_1";
    public static string Sound_s36_fishin2 = "Island_02_p2_fish_in_2";
    public static string Sound_s36_cable = "Island_02_p2_hero_cable";
    public static string Sound_s36_shark_empty_message = "Island_02_p2_shark_empty message";
    public static string Sound_s36_smsCrabSharkAndSharkCrab = "Island_02_p1 - LobstersendSMStoSharksendSMStoLobster";
    public static string Sound_s36_sportLoop = "Island_02_p1 - SportMusicLoop";
    public static string Sound_s36_selfi = "Island_02_p2_shark_selfi";
    /// <summary>
    /// Seven Simon fields map to six distinct values: Sound_s36_simon_sound7 holds the same string
    /// as Sound_s36_simon_sound1, so both play the same clip.
    /// </summary>
    public static string Sound_s36_simon_sound1 = "SimonGame-SimonSounds-00";
    public static string Sound_s36_simon_sound2 = "SimonGame-SimonSounds-01";
    public static string Sound_s36_simon_sound3 = "SimonGame-SimonSounds-02";
    public static string Sound_s36_simon_sound4 = "SimonGame-SimonSounds-03";
    public static string Sound_s36_simon_sound5 = "SimonGame-SimonSounds-04";
    public static string Sound_s36_simon_sound6 = "SimonGame-SimonSounds-05";
    public static string Sound_s36_simon_sound7 = "SimonGame-SimonSounds-00";
    public static string Sound_s36_simon_win = "SimonGame-Win-Sequence-01";
    public static string Sound_s36_simon_wrong = "SimonGame-Wrong-Sequence";
    public static string Sound_s36_enter = "Island_02_PlanetEnter";
    public static string Sound_s36_switch_fish = "Island_02_SwitchTVinAquarium";
    /// <summary>
    /// Sound_s36_electric_loop and Sound_s37_electric_loop hold the same name; each screen's folder
    /// supplies its own copy, and whichever folder is loaded answers the lookup.
    /// </summary>
    public static string Sound_s36_electric_loop = "AquariumElectricloop";
    public static string Sound_s36_vcr_cassette = "Island_02_p1_vcr_cassette - including phone fall on ground";

    //Screen37
    public static string Sound_s37_open = "island_3_open";
    public static string Sound_s37_pipe_eye1 = "island_3_pipe_eye1";
    public static string Sound_s37_pipe_eye2 = "island_3_pipe_eye2";
    public static string Sound_s37_move_tv = "island_3_move_tv";
    public static string Sound_s37_move_feather = "island_3_move_feather";
    public static string Sound_s37_mask = "island_3_mask";
    public static string Sound_s37_guitar = "island_3_guitar";
    public static string Sound_s37_fix_antenna = "island_3_fix_antenna";
    public static string Sound_s37_cable = "island_3_cable";
    public static string Sound_s37_ask_flower = "island_3_ask_flower";
    public static string Sound_s37_antenna_to = "island_3_antenna_to";
    public static string Sound_s37_electric_loop = "AquariumElectricloop";

    //Screen38
    public static string Sound_s38_cave_idle1 = "Island_water_cave_idle1";
    public static string Sound_s38_fish1 = "Island_water_fish1";
    public static string Sound_s38_fish2 = "Island_water_fish2";
    public static string Sound_s38_fish3 = "Island_water_fish3";
    public static string Sound_s38_hook_anchor = "Island_water_hook_anchor";
    public static string Sound_s38_idle1_cave = "Island_water_idle1_cave";
    public static string Sound_s38_idle1_out = "Island_water_idle1_out";
    public static string Sound_s38_idle2_door = "Island_water_idle2_door";
    public static string Sound_s38_idle2_idle1 = "Island_water_idle2_idle1";
    public static string Sound_s38_idle3_cave = "Island_water_idle3_cave";
    public static string Sound_s38_idle3_idle1 = "Island_water_idle3_idle1";
    public static string Sound_s38_leave_anchor = "Island_water_leave_anchor";
    public static string Sound_s38_leave_hook = "Island_water_leave_hook";
    public static string Sound_s38_open = "Island_water_open";
    public static string Sound_s38_open_door1 = "Island_water_open_door1";
    public static string Sound_s38_open_door2 = "Island_water_open_door2";
    public static string Sound_s38_take_hook = "Island_water_take_hook";
    public static string Sound_s38_take_tape = "Island_water_take_tape";
    public static string Sound_s38_worm = "Island_water_worm";
    public static string Sound_s38_ref_game_one = "Ref-iconGame_ChooseTV-One";
    public static string Sound_s38_ref_game_two = "Ref-iconGame_ChooseTV-Two";
    public static string Sound_s38_ref_game_right = "Ref-iconGame_ChooseTheRightPair-OnlyRightAnimation";
    public static string Sound_s38_ref_game_wrong = "Ref-iconGame_ChooseTheWrongPair-OnlyWrongAnimation";
    public static string Sound_s38_ref_game_open = "Ref-iconGame_Open";
    public static string Sound_s38_ref_game_win = "Ref-iconGame_Win-OnlyWinAnimation";

    //Screen39
    public static string Sound_s39_cable = "island_cave_cable";
    public static string Sound_s39_CableNo = "island_cave_cable_no";
    public static string Sound_s39_EyeIn = "island_cave_eye_in";
    public static string Sound_s39_EyeOut = "island_cave_eye_out";
    public static string Sound_s39_freeGuitar = "island_cave_free_guitar";
    public static string Sound_s39_GuitarCable = "island_cave_guitar_cable";
    public static string Sound_s39_GuitarStuck = "island_cave_guitar_stuck";
    public static string Sound_s39_idle1_idle2 = "island_cave_idle1_idle2";
    public static string Sound_s39_idle1_out = "island_cave_idle1_out";
    public static string Sound_s39_idle2_idle1 = "island_cave_idle2_idle1";
    public static string Sound_s39_idle2_out = "island_cave_idle2_out";
    public static string Sound_s39_lights_on = "island_cave_light_on";
    public static string Sound_s39_monster = "island_cave_monster";
    public static string Sound_s39_out_idle1 = "island_cave_out_idle1";
    public static string Sound_s39_take_guitar = "island_cave_take_guitar";

    //BirdGame
    public static string Sound_birdgame_jump = "Bird Jump A";
    public static string Sound_birdgame_walk = "Bird Walk A";
    public static string Sound_birdgame_press = "Button Press A";
    public static string Sound_birdgame_die_electricity = "Die from Electricity A";
    public static string Sound_birdgame_die_spike = "Die from Spike C";
    public static string Sound_birdgame_win = "Game Win Music F";
    public static string Sound_birdgame_gate_open = "Gate Open A";
    public static string Sound_birdgame_jumper = "Jump on Jumper A";
    public static string Sound_birdgame_lights_off = "Lights off C";
    public static string Sound_birdgame_switch = "Switch Activate B";
    public static string Sound_birdgame_time_warning = "Time Warning Loop C";
    public static string Sound_birdgame_win_music = "GameWinSound";
    public static string Sound_birdgame_wrong_buzz = "wrong_buzz";

    //NumbersGame
    public static string Sound_numbersgame_battery = "Battery Enter C";
    public static string Sound_numbersgame_add = "Cube Added A";
    public static string Sound_numbersgame_delete = "Cube Deleted C";
    public static string Sound_numbersgame_start = "Level Start A";
    public static string Sound_numbersgame_select = "Select Cube A";
    public static string Sound_numbersgame_unselect = "Unselect Cube A";
    public static string Sound_numbersgame_win = "GameWinSound";

    //RiverGame
    public static string Sound_rivergame_ina = "boat_in_1_A";
    public static string Sound_rivergame_inb = "boat_in_1_B";
    public static string Sound_rivergame_move = "boat_left"; 
    public static string Sound_rivergame_outa = "boat_out_A";
    public static string Sound_rivergame_outb = "boat_out_B";
    public static string Sound_rivergame_lose = "Lose_A";
    public static string Sound_rivergame_open = "Open_A";
    public static string Sound_rivergame_win = "win_B";

    //Screen43
    public static string Sound_s43_traffic_p1_birdMan_horse_end = "traffic_p1_birdMan_horse_end";
    public static string Sound_s43_traffic_p1_birdMan_horse_play = "traffic_p1_birdMan_horse_play";
    public static string Sound_s43_traffic_p1_birdMan_Idl1_to_Idle3 = "traffic_p1_birdMan_Idl1_to_Idle3";
    public static string Sound_s43_traffic_p1_birdMan_idle1_to_horse = "traffic_p1_birdMan_idle1_to_horse";
    public static string Sound_s43_traffic_p1_birdMan_idle3_horse = "traffic_p1_birdMan_idle3_horse";
    public static string Sound_s43_traffic_p1_birdMan_idle3_to_idle1 = "traffic_p1_birdMan_idle3_to_idle1";
    public static string Sound_s43_traffic_p1_birdMan_lizard_start = "traffic_p1_birdMan_lizard_start";
    public static string Sound_s43_traffic_p1_birdMan_lizard_loop = "traffic_p1_birdMan_lizard_loop";
    public static string Sound_s43_traffic_p1_birdMan_lizard_end = "traffic_p1_birdMan_lizard_end";
    public static string Sound_s43_traffic_p1_birdMan_Up = "traffic_p1_birdMan_Up";
    public static string Sound_s43_traffic_p1_BM_idle_1_sit = "traffic_p1_BM_idle_1_sit";

    /// <summary>
    /// Sound_s43_traffic_p1_hero_tail3 starts with a capital letter in its value, unlike its
    /// neighbours. Because the match is case-sensitive, this must agree with the asset's name.
    /// </summary>
    public static string Sound_s43_traffic_p1_door_key = "traffic_p1_door_key";
    public static string Sound_s43_traffic_p1_elephant_play = "traffic_p1_elephant_play";
    public static string Sound_s43_traffic_p1_enter = "traffic_p1_enter";
    public static string Sound_s43_traffic_p1_hero_elephant = "traffic_p1_hero_elephant";
    public static string Sound_s43_traffic_p1_hero_horse = "traffic_p1_hero_horse";
    public static string Sound_s43_traffic_p1_hero_idle1_to_idle3 = "traffic_p1_hero_idle1_to_idle3";
    public static string Sound_s43_traffic_p1_hero_idle2_sit = "traffic_p1_hero_idle2_sit";
    public static string Sound_s43_traffic_p1_hero_idle2_to_idle1 = "traffic_p1_hero_idle2_to_idle1";
    public static string Sound_s43_traffic_p1_hero_idle2_to_idle3 = "traffic_p1_hero_idle2_to_idle3";
    public static string Sound_s43_traffic_p1_hero_idle2_up = "traffic_p1_hero_idle2_up";
    public static string Sound_s43_traffic_p1_hero_idle3_sit = "traffic_p1_hero_idle3_sit";
    public static string Sound_s43_traffic_p1_hero_idle3_to_idle2 = "traffic_p1_hero_idle3_to_idle2";
    public static string Sound_s43_traffic_p1_hero_idle3_up = "traffic_p1_hero_idle3_up";
    public static string Sound_s43_traffic_p1_hero_pickKey = "traffic_p1_hero_pickKey";
    public static string Sound_s43_traffic_p1_hero_tail2 = "traffic_p1_hero_tail2";
    public static string Sound_s43_traffic_p1_hero_tail3 = "Traffic_p1_hero_tail3";
    public static string Sound_s43_traffic_p1_hero_tail_no = "traffic_p1_hero_tail_no";
    public static string Sound_s43_traffic_p1_horse_close = "traffic_p1_horse_close";
    public static string Sound_s43_traffic_p1_idle1_sit_idle = "traffic_p1_idle1_sit_idle";

    /// <summary>
    /// Sound_s43_traffic_p1_horse_part_jump has a value without the traffic prefix, so it matches a
    /// differently named asset in the same folder.
    /// </summary>
    public static string Sound_s43_traffic_p1_idle1_to_idle2 = "traffic_p1_idle1_to_idle2";
    public static string Sound_s43_traffic_p1_idle_1_sit = "traffic_p1_idle_1_sit";
    public static string Sound_s43_traffic_p1_idle_1_up = "traffic_p1_idle_1_up";
    public static string Sound_s43_traffic_p1_mini_game_close = "traffic_p1_mini_game_close";
    public static string Sound_s43_traffic_p1_mini_game_finish = "traffic_p1_mini_game_finish";
    public static string Sound_s43_traffic_p1_pick_battery = "traffic_p1_pick_battery";
    public static string Sound_s43_traffic_p1_rodeo = "traffic_p1_rodeo";
    public static string Sound_s43_traffic_p1_rodeo_end = "traffic_p1_rodeo_end";
    public static string Sound_s43_traffic_p1_rodeo_guitar_play = "traffic_p1_rodeo_guitar_play";
    public static string Sound_s43_traffic_p1_rodeo_loop = "traffic_p1_rodeo_loop";
    public static string Sound_s43_traffic_p1_horse_part_jump = "horse_part_jump";

    //Screen44 
    public static string Sound_s44_Cash_ball = "Cash_ball"; 
    public static string Sound_s44_Cash_bird_mouth_in = "Cash_bird_mouth_in"; 
    public static string Sound_s44_Cash_bird_music = "Cash_bird_music"; 
    public static string Sound_s44_Cash_bird_music_finish = "Cash_bird_music_finish"; 
    public static string Sound_s44_Cash_bird_music_loop = "Cash_bird_music_loop";
    public static string Sound_s44_Cash_bird_nose_to_idle1 = "Cash_bird_nose_to_idle1";
    public static string Sound_s44_Cash_bird_out1 = "Cash_bird_out1"; 
    public static string Sound_s44_Cash_bird_out2 = "Cash_bird_out2"; 
    public static string Sound_s44_Cash_bird_sit = "Cash_bird_sit"; 
    public static string Sound_s44_Cash_bird_to_idle1 = "Cash_bird_to_idle1"; 
    public static string Sound_s44_Cash_bird_up = "Cash_bird_up"; 
    public static string Sound_s44_Cash_cash_bird1 = "Cash_cash_bird1"; 
    public static string Sound_s44_Cash_caspomat_choose_amount = "Cash_caspomat_choose_amount"; 
    public static string Sound_s44_Cash_caspomat_close = "Cash_caspomat_close"; 
    public static string Sound_s44_Cash_caspomat_enter = "Cash_caspomat_enter"; 
    public static string Sound_s44_Cash_caspomat_fail = "Cash_caspomat_fail"; 
    public static string Sound_s44_Cash_caspomat_success = "Cash_caspomat_success"; 
    public static string Sound_s44_Cash_caspomat_number1 = "Cash_caspomat_number1"; 
    public static string Sound_s44_Cash_caspomat_number2 = "Cash_caspomat_number2"; 
    public static string Sound_s44_Cash_caspomat_number3 = "Cash_caspomat_number3"; 
    public static string Sound_s44_Cash_caspomat_number4 = "Cash_caspomat_number4"; 
    public static string Sound_s44_Cash_elephant_enter = "Cash_elephant_enter"; 
    public static string Sound_s44_Cash_enter1 = "Cash_enter1"; 
    public static string Sound_s44_Cash_flower_out_all = "Cash_flower_out_all";
    public static string Sound_s44_Cash_giraffe_and_armadillo_fight_loop = "Cash_giraffe_and_armadillo_fight_loop"; 
    public static string Sound_s44_Cash_hero_cash = "Cash_hero_cash";
    public static string Sound_s44_Cash_hero_idle5_to_idle1 = "Cash_hero_idle5_to_idle1"; 
    public static string Sound_s44_Cash_hero_out_no = "Cash_hero_out_no"; 
    public static string Sound_s44_Cash_hero_sit = "Cash_hero_sit";
    public static string Sound_s44_Cash_idle1_loop = "Cash_idle1_loop";
    public static string Sound_s44_Cash_idle1_to_cactus = "Cash_idle1_to_cactus";
    public static string Sound_s44_Cash_idle1_to_pipe = "Cash_idle1_to_pipe";
    public static string Sound_s44_Cash_idle1_to_traffic = "Cash_idle1_to_traffic"; 
    public static string Sound_s44_Cash_inflates1 = "Cash_inflates1"; 
    public static string Sound_s44_Cash_inflates2 = "Cash_inflates2"; 
    public static string Sound_s44_Cash_inflates3 = "Cash_inflates3"; 
    public static string Sound_s44_Cash_jump = "Cash_jump"; 
    public static string Sound_s44_Cash_jump_loop_one_jump = "Cash_jump_loop_one_jump";
    public static string Sound_s44_Cash_jump_to_idle5 = "Cash_jump_to_idle5"; 
    public static string Sound_s44_Cash_money = "Cash_money"; 
    public static string Sound_s44_Cash_news_enter = "Cash_news_enter"; 
    public static string Sound_s44_Cash_news_exit = "Cash_news_exit"; 
    public static string Sound_s44_Cash_no_money = "Cash_no_money"; 
    public static string Sound_s44_Cash_nose = "Cash_nose";
    public static string Sound_s44_Cash_nose_to_cash = "Cash_nose_to_cash"; 
    public static string Sound_s44_Cash_nose_to_pipe = "Cash_nose_to_pipe"; 
    public static string Sound_s44_Cash_open = "Cash_open"; 
    public static string Sound_s44_Cash_stick = "Cash_stick"; 
    public static string Sound_s44_Cash_stop = "Cash_stop"; 
    public static string Sound_s44_Cash_take_money = "Cash_take_money"; 
    public static string Sound_s44_Cash_talk_boss1 = "Cash_talk_boss1"; 
    public static string Sound_s44_Cash_to_money = "Cash_to_money";
    public static string Sound_s44_Cactus_to_idle1 = "Cactus_to_idle1"; 
    
    //Screen45
    public static string Sound_s45_Cactus_bird_drunk_music_loop = "Cactus_bird_drunk_music_loop";
    public static string Sound_s45_Cactus_bird_music_finish = "Cactus_bird_music_finish";
    public static string Sound_s45_Cactus_bird_music_loop_guitar = "Cactus_bird_music_loop_guitar";
    public static string Sound_s45_Cactus_bird_toMusic = "Cactus_bird_toMusic";
    public static string Sound_s45_Cactus_boss_clouds = "Cactus_boss_clouds";
    public static string Sound_s45_Cactus_boss_loseRiddle = "Cactus_boss_loseRiddle";
    public static string Sound_s45_Cactus_boss_toClouds = "Cactus_boss_toClouds";
    public static string Sound_s45_Cactus_cactus1_drunk_idle_loop = "Cactus_cactus1_drunk_idle_loop";
    public static string Sound_s45_Cactus_cactus1_toDrunk = "Cactus_cactus1_toDrunk";
    public static string Sound_s45_Cactus_cactus1_toIdle = "Cactus_cactus1_toIdle";
    public static string Sound_s45_Cactus_dance = "Cactus_dance";
    public static string Sound_s45_Cactus_enter = "Cactus_enter";
    public static string Sound_s45_Cactus_finish = "Cactus_finish";
    public static string Sound_s45_Cactus_funny = "Cactus_funny";
    public static string Sound_s45_Cactus_funny_all = "Cactus_funny_all";
    public static string Sound_s45_Cactus_funny_balls = "Cactus_funny_balls";
    public static string Sound_s45_Cactus_funny_banana = "Cactus_funny_banana";
    public static string Sound_s45_Cactus_funny_bananaBalls = "Cactus_funny_bananaBalls";
    public static string Sound_s45_Cactus_funny_bike = "Cactus_funny_bike";
    public static string Sound_s45_Cactus_funny_bikeBalls = "Cactus_funny_bikeBalls";
    public static string Sound_s45_Cactus_funny_bikeBanana = "Cactus_funny_bikeBanana";
    public static string Sound_s45_Cactus_hero_idle1ToIdle2 = "Cactus_hero_idle1ToIdle2";
    public static string Sound_s45_Cactus_hero_idle1ToOut = "Cactus_hero_idle1ToOut";
    public static string Sound_s45_Cactus_hero_idle2ToIdle1 = "Cactus_hero_idle2ToIdle1";
    public static string Sound_s45_Cactus_hero_idle3ToIdle1 = "Cactus_hero_idle3ToIdle1";
    public static string Sound_s45_Cactus_hero_look = "Cactus_hero_look";
    public static string Sound_s45_Cactus_hero_takeBall1 = "Cactus_hero_takeBall1";
    public static string Sound_s45_Cactus_hero_takeBall2 = "Cactus_hero_takeBall2";
    public static string Sound_s45_Cactus_hero_takeBottle = "Cactus_hero_takeBottle";
    public static string Sound_s45_Cactus_open = "Cactus_open";
    public static string Sound_s45_Cactus_putAlcohol = "Cactus_putAlcohol";
    public static string Sound_s45_Cactus_stop1 = "Cactus_stop1";
    public static string Sound_s45_Cactus_stop2 = "Cactus_stop2";
    public static string Sound_s45_Cactus_strong1 = "Cactus_strong1";
    public static string Sound_s45_Cactus_strong2 = "Cactus_strong2";
    public static string Sound_s45_Cactus_takeSabres = "Cactus_takeSabres";
    public static string Sound_s45_Cactus_talkBoss1 = "Cactus_talkBoss1";
    public static string Sound_s45_Cactus_talkBoss2 = "Cactus_talkBoss2";
    public static string Sound_s45_Cactus_throwBall = "Cactus_throwBall";
    public static string Sound_s45_Cactus_toDizzy2 = "Cactus_toDizzy2";
    public static string Sound_s45_Cactus_toDizzy3 = "Cactus_toDizzy3";
    public static string Sound_s45_Cactus_winRiddle = "Cactus_winRiddle";
    public static string Sound_s45_Cactus_Cactus_boss_river_riddle = "Cactus_boss_river_riddle";

    //Screen46
    public static string Sound_s46_traffic_p2_birdman_birdy_cycleloop = "traffic_p2_birdman_birdy_cycle-loop";
    public static string Sound_s46_traffic_p2_birdman_birdy_down = "traffic_p2_birdman_birdy_down";
    public static string Sound_s46_traffic_p2_birdman_birdy_hero = "traffic_p2_birdman_birdy_hero";
    public static string Sound_s46_traffic_p2_birdman_birdy_up = "traffic_p2_birdman_birdy_up";
    public static string Sound_s46_traffic_p2_birdman_elephant_nose = "traffic_p2_birdman_elephant_nose";
    public static string Sound_s46_traffic_p2_birdman_idle1_left = "traffic_p2_birdman_idle1_left";
    public static string Sound_s46_traffic_p2_birdman_nose_down = "traffic_p2_birdman_nose_down";
    public static string Sound_s46_traffic_p2_birdman_nose_idle = "traffic_p2_birdman_nose_idle";
    public static string Sound_s46_traffic_p2_birdman_try_birdy = "traffic_p2_birdman_try_birdy";
    public static string Sound_s46_traffic_p2_elephant_push = "traffic_p2_elephant_push";
    public static string Sound_s46_traffic_p2_enter_left = "traffic_p2_enter_left";
    public static string Sound_s46_traffic_p2_hero_clap_birdy = "traffic_p2_hero_clap_birdy";
    public static string Sound_s46_traffic_p2_hero_elephant_down = "traffic_p2_hero_elephant_down";
    public static string Sound_s46_traffic_p2_hero_elephant_push_idle1 = "traffic_p2_hero_elephant_push_idle1";
    public static string Sound_s46_traffic_p2_hero_idle1_sit = "traffic_p2_hero_idle1_sit";
    public static string Sound_s46_traffic_p2_hero_idle1_to_left = "traffic_p2_hero_idle1_to_left";
    public static string Sound_s46_traffic_p2_hero_idle1_up = "traffic_p2_hero_idle1_up";
    public static string Sound_s46_traffic_p2_hero_stick_in = "traffic_p2_hero_stick_in";
    public static string Sound_s46_traffic_p2_hero_stick_try = "traffic_p2_hero_stick_try";
    public static string Sound_s46_traffic_p2_hero_stick_try_elephant = "traffic_p2_hero_stick_try_elephant";
    public static string Sound_s46_traffic_p2_wheel_pickUp = "traffic_p2_wheel_pickUp";

    //Screen47
    public static string Sound_s47_Limo_back_to_monkey_game = "Limo_back_to_monkey_game";
    public static string Sound_s47_Limo_balloon1 = "Limo_balloon1";
    public static string Sound_s47_Limo_balloon1_short = "Limo_balloon1_short";
    public static string Sound_s47_Limo_balloon_balloon = "Limo_balloon_balloon";
    public static string Sound_s47_Limo_balloon_feather = "Limo_balloon_feather";
    public static string Sound_s47_Limo_balloon_paper = "Limo_balloon_paper";
    public static string Sound_s47_Limo_balloon_present = "Limo_balloon_present";
    public static string Sound_s47_Limo_ball_pick = "Limo_ball_pick";
    public static string Sound_s47_Limo_banana1 = "Limo_banana1";
    public static string Sound_s47_Limo_banana_balloon = "Limo_banana_balloon";
    public static string Sound_s47_Limo_banana_feather = "Limo_banana_feather";
    public static string Sound_s47_Limo_banana_paper = "Limo_banana_paper";
    public static string Sound_s47_Limo_banana_paper2 = "Limo_banana_paper2";
    public static string Sound_s47_Limo_banana_present = "Limo_banana_present";
    public static string Sound_s47_Limo_cry1 = "Limo_cry1";
    public static string Sound_s47_Limo_cry_balloon = "Limo_cry_balloon";
    public static string Sound_s47_Limo_cry_feather = "Limo_cry_feather";
    public static string Sound_s47_Limo_cry_paper = "Limo_cry_paper";
    public static string Sound_s47_Limo_cry_present = "Limo_cry_present";
    public static string Sound_s47_Limo_enter = "Limo_enter";
    public static string Sound_s47_Limo_hero_armadila = "Limo_hero_armadila";
    public static string Sound_s47_Limo_hero_banana = "Limo_hero_banana";
    public static string Sound_s47_Limo_hero_bottle = "Limo_hero_bottle";
    public static string Sound_s47_Limo_hero_giraff_talk2 = "Limo_hero_giraff_talk2";
    public static string Sound_s47_Limo_hero_give_moeny1 = "Limo_hero_give_moeny1";
    public static string Sound_s47_Limo_hero_give_money_wrong = "Limo_hero_give_money_wrong";
    public static string Sound_s47_Limo_mad1 = "Limo_mad1";
    public static string Sound_s47_Limo_mad_balloon = "Limo_mad_balloon";
    public static string Sound_s47_Limo_mad_feather = "Limo_mad_feather";
    public static string Sound_s47_Limo_mad_paper = "Limo_mad_paper";
    public static string Sound_s47_Limo_mad_present = "Limo_mad_present";
    public static string Sound_s47_Limo_memory_game = "Limo_memory_game";
    public static string Sound_s47_Limo_memory_game_door_close = "Limo_memory_game_door_close";
    public static string Sound_s47_Limo_memory_popup = "Limo_memory_popup";
    public static string Sound_s47_Limo_memory_popup_down = "Limo_memory_popup_down";
    public static string Sound_s47_Limo_memory_v = "Limo_memory_v";
    public static string Sound_s47_Limo_memory_win = "Limo_memory_win";
    public static string Sound_s47_Limo_memory_x = "Limo_memory_x";
    public static string Sound_s47_Limo_monkey_game_idle_to_idle1 = "Limo_monkey_game_idle_to_idle1";
    public static string Sound_s47_Limo_sleep1 = "Limo_sleep1";
    public static string Sound_s47_Limo_sleep_balloon = "Limo_sleep_balloon";
    public static string Sound_s47_Limo_sleep_feather = "Limo_sleep_feather";
    public static string Sound_s47_Limo_sleep_paper = "Limo_sleep_paper";
    public static string Sound_s47_Limo_sleep_present = "Limo_sleep_present";
    public static string Sound_s47_weel_limo = "weel_limo";
    public static string Sound_s47_time_buzzer = "time_buzzer";
    public static string Sound_s47_Limo_hero_giraff_short = "Limo_hero_giraff_short";
    public static string Sound_s47_Limo_idle_to_left = "Limo_idle_to_left";

    //Screen48
    public static string Sound_s48_cactus_end_finish_walk = "cactus_end_finish_walk";
    public static string Sound_s48_cactus_end_finish_hug = "cactus_end_finish_hug";

    //Screen49
    public static string Sound_s49_cactus_end_enter = "cactus_end_enter";
    public static string Sound_s49_cactus_end_idle2_loop = "cactus_end_idle2_loop";
    public static string Sound_s49_cactus_end_enter_elevator = "cactus_end_enter_elevator";
    public static string Sound_s49_cactus_end_flower_pick = "cactus_end_flower_pick";
    public static string Sound_s49_cactus_end_idle1_to_idle2 = "cactus_end_idle1_to_idle2";
    public static string Sound_s49_cactus_end_open_elevator = "cactus_end_open_elevator";


    /// <summary>
    /// Each flag is set by the matching Pause method only when its source was playing, and cleared
    /// by the matching Continue method. This lets Continue resume only what this class paused,
    /// leaving stopped sources alone.
    /// </summary>
    private bool mSoundGeneral1IsPaused = false;
    private bool mSound1IsPaused = false;
    private bool mSound2IsPaused = false;
    private bool mSound3IsPaused = false;

    /// <summary>
    /// Source for general clips; PlayGeneralSound replaces its clip and restarts it on each call.
    /// </summary>
    private AudioSource soundsAudioGenerealSource;
    /// <summary>
    /// Source used by PlaySound through PlayOneShot, so several clips can overlap on it. Pausing or
    /// stopping it affects all of them at once.
    /// </summary>
    private AudioSource soundsAudioSource;
    /// <summary>
    /// Source for PlaySound2; each call replaces its clip, so only one clip at a time plays here.
    /// </summary>
    private AudioSource soundsAudioSource2;
    /// <summary>
    /// Source for PlaySound3; it behaves like the PlaySound2 source, but is separate so that two
    /// replaceable clips can run at the same time.
    /// </summary>
    private AudioSource soundsAudioSource3;
    /// <summary>
    /// Background music source. Its volume is stored as the requested volume multiplied by the
    /// player's musicVolume.
    /// </summary>
    private AudioSource backgroundMusicAudioSource;
    /// <summary>
    /// Clips for the current screen, replaced on each PrepareAudioForScreen call; null until the
    /// first call, and GetSound then returns null.
    /// </summary>
    private AudioClip[] sounds;
    /// <summary>
    /// Pipes clips; null unless PreparePipesAudio has run and UnLoadPipesAudio has not run since.
    /// </summary>
    private AudioClip[] pipeSounds;
    /// <summary>
    /// Loaded once; PrepareGeneralSounds skips the load while this is non-null.
    /// </summary>
    private AudioClip[] generalSounds;

    /// <summary>
    /// Maps a screen index to a Resources folder name. Index 0 is "OpeningScreen", index 1 is
    /// "IntroMovie", "ScreenN" sits at index N+1 up to Screen39 at 40, indices 41 to 43 hold the
    /// three mini-game folders, and Screen43 through Screen51 follow at 44 to 52. There is no
    /// Screen40 to Screen42 entry, and indices outside 0 to 52 throw.
    /// </summary>
    private string[] ScreenNames = new string[] {
        "OpeningScreen", "IntroMovie", "Screen1", "Screen2", "Screen3", "Screen4", "Screen5",
        "Screen6", "Screen7", "Screen8", "Screen9", "Screen10", "Screen11", "Screen12", "Screen13",
        "Screen14", "Screen15", "Screen16", "Screen17", "Screen18", "Screen19", "Screen20",
        "Screen21", "Screen22", "Screen23", "Screen24", "Screen25", "Screen26", "Screen27", "Screen28",
        "Screen29", "Screen30", "Screen31", "Screen32", "Screen33", "Screen34", "Screen35",
        "Screen36", "Screen37", "Screen38", "Screen39","BirdGame", "NumbersGame", "RiverGame", "Screen43", 
        "Screen44", "Screen45", "Screen46", "Screen47", "Screen48", "Screen49", "Screen50", "Screen51",
    };

    /// <summary>
    /// Must be called once before any other method, since every play, pause, stop and volume method
    /// dereferences the sources created here. Each call adds five more AudioSource components to
    /// this GameObject and rebinds the fields to the new ones.
    /// </summary>
    public void Initialize()
    {
        // Drops any per-screen and pipes arrays so that the next PrepareAudioForScreen or
        // PreparePipesAudio call loads fresh instead of reusing old references.
        sounds = null;
        pipeSounds = null;

        // All five sources live on this object, so they share its position and lifetime. Unity's
        // default AudioSource settings apply until a play method sets clip, loop and volume.
        soundsAudioGenerealSource = gameObject.AddComponent<AudioSource>();
        soundsAudioSource = gameObject.AddComponent<AudioSource>();
        soundsAudioSource2 = gameObject.AddComponent<AudioSource>();
        soundsAudioSource3 = gameObject.AddComponent<AudioSource>();
        backgroundMusicAudioSource = gameObject.AddComponent<AudioSource>();

        // Loads the general clips now, so PlayGeneralSound works right after initialization.
        PrepareGeneralSounds();
    }

    /// <summary>
    /// Loads every AudioClip under the Resources folder "General" on the first call only; later
    /// calls return at once because the array is kept. An empty folder gives a zero-length array,
    /// which still counts as loaded.
    /// </summary>
    public void PrepareGeneralSounds()
    {
        if (generalSounds == null)
        {
            Debug.Log("Loading general sounds");
            generalSounds = Resources.LoadAll<AudioClip>("General");
            Debug.Log("Number of general sounds loaded: " + generalSounds.Length);
        }
    }

    /// <summary>
    /// Loads the "Pipes" clips on the first call after construction or after UnLoadPipesAudio.
    /// Until then, pipe names passed to PlaySound and the like find nothing.
    /// </summary>
    public void PreparePipesAudio()
    {
        if (pipeSounds == null)
        {
            Debug.Log("Loading sounds for pipes screens");
            pipeSounds = Resources.LoadAll<AudioClip>("Pipes");
            Debug.Log("Number of sounds loaded: " + pipeSounds.Length);
        }
    }

    /// <summary>
    /// Unloads every pipes clip and clears the array. Afterward PlaySound, PlaySound2 and
    /// PlaySound3 stop falling back to pipes, and PreparePipesAudio loads them again if called.
    /// </summary>
    public void UnLoadPipesAudio()
    {
        if (pipeSounds != null)
        {
            Debug.Log("UnLoading " + pipeSounds.Length + " pipes sounds");
            for (int i = 0; i < pipeSounds.Length; i++)
            {
                // Each entry is released with Resources.UnloadAsset and then nulled, before the
                // array itself is dropped.
                Resources.UnloadAsset(pipeSounds[i]);
                pipeSounds[i] = null;
            }

            pipeSounds = null;
        }
    }

    /// <summary>
    /// Releases the previous screen's clips and loads the folder named by ScreenNames[screenIndex].
    /// For example, screenIndex 2 loads "Screen1" and screenIndex 41 loads "BirdGame". An index
    /// outside 0 to 52 throws before anything loads but after the old clips are released, which
    /// leaves sounds null.
    /// </summary>
    public void PrepareAudioForScreen(int screenIndex, bool keepBackgroundMusic)
    {
        if (sounds != null)
        {
            Debug.Log("UnLoading " + sounds.Length + " sounds for previous screen");
            for (int i = 0; i < sounds.Length; i++)
            {
                // When keepBackgroundMusic is true, a clip named "backround_music" is kept loaded,
                // so the background source can keep using it across the screen change. Every other
                // clip, and that one too when the flag is false, is unloaded.
                if (sounds[i].name != "backround_music" || !keepBackgroundMusic)
                {
                    Resources.UnloadAsset(sounds[i]);
                }
                // Every entry is nulled whether or not it was unloaded, so the old array never
                // hands out a clip after this point.
                sounds[i] = null;
            }

            sounds = null;
        }

        Debug.Log("Loading sounds for screen " + screenIndex);
        string screenName = ScreenNames[screenIndex];
        // Loads every AudioClip in that folder; a missing or empty folder gives an empty array,
        // and lookups then return null.
        sounds = Resources.LoadAll<AudioClip>(screenName);
        Debug.Log("Number of sounds loaded: " + sounds.Length);

        // A new screen starts with no remembered pauses, so a later Continue call won't resume a
        // source paused on the previous screen.
        mSound1IsPaused = false;
        mSound2IsPaused = false;
        mSound3IsPaused = false;
        mSoundGeneral1IsPaused = false;
    }

    /// <summary>
    /// False while the background source is paused, stopped or never started, and also when
    /// soundsEnabled kept PlayBackgroundMusicScreen from calling Play.
    /// </summary>
    public bool IsBackgroundMusicPlaying()
    {
        return backgroundMusicAudioSource.isPlaying;
    }

    // gets the current background volume relative to the 'musicVolume' from the player data
    public float GetBackgroundMusicVolume()
    {
        // A musicVolume of zero returns 0 here rather than dividing, which with floats would give
        // NaN or infinity.
        if (GameManager.Instance.playerData.general.musicVolume == 0)
        {
            return 0f;
        }


        return backgroundMusicAudioSource.volume / GameManager.Instance.playerData.general.musicVolume;
    }

    // smoothly changes the background music volume from CURRENT volume to 'toVolume'
    public void BackgroundMusicVolumeChange(float toVolume, float effectTime)
    {
        // An effectTime of exactly zero sets the volume at once; any other value goes to a DOTween
        // fade.
        if (effectTime == 0f)
        {
            // immediate change of the volume
            backgroundMusicAudioSource.volume = toVolume * GameManager.Instance.playerData.general.musicVolume;
        }
        else
        {
            // change the volume gradually
            backgroundMusicAudioSource.DOFade(toVolume * GameManager.Instance.playerData.general.musicVolume, effectTime);
        }
    }

    /// <summary>
    /// Plays the background track in one of two ways. With a screen index, it loads
    /// "backround_music" straight from that screen's folder. With the default -1, it uses a clip of
    /// that name from the already loaded sounds array. Both paths set clip, volume and loop even
    /// when sound is off and only skip the Play call.
    /// </summary>
    public void PlayBackgroundMusicScreen(int screenIndex = -1, float volume = 1f, bool loop = true)
    {
        if (screenIndex != -1)
        {
            // The folder comes from ScreenNames[screenIndex + 1]. For example, screenIndex 2 gives
            // "Screen2/backround_music" and screenIndex 0 gives "IntroMovie/backround_music".
            // Index 52 or higher throws, and -1 never reaches this line.
            string screenName = (ScreenNames[screenIndex + 1]) + "/backround_music";
            // Resources.Load returns null when no such asset exists; the null clip is still
            // assigned, and Play then has nothing to play.
            AudioClip bgClip = Resources.Load<AudioClip>(screenName);

            backgroundMusicAudioSource.clip = bgClip;
            backgroundMusicAudioSource.volume = volume * GameManager.Instance.playerData.general.musicVolume;
            backgroundMusicAudioSource.loop = loop;
            if (GameManager.Instance.playerData.general.soundsEnabled)
            {
                backgroundMusicAudioSource.Play();
            }
        }
        else
        {
            // Depends on PrepareAudioForScreen having loaded the current screen's folder. With no
            // match, the background source is left exactly as it was.
            AudioClip bgClip = GetSound(sounds, "backround_music");
            if (bgClip != null)
            {
                backgroundMusicAudioSource.clip = bgClip;
                backgroundMusicAudioSource.volume = volume * GameManager.Instance.playerData.general.musicVolume;
                backgroundMusicAudioSource.loop = loop;
                if (GameManager.Instance.playerData.general.soundsEnabled)
                {
                    backgroundMusicAudioSource.Play();
                }
            }
        }
    }


    /// <summary>
    /// Pauses the three effect sources through their Pause methods so their flags are set. Neither
    /// the general source nor the background music is paused here.
    /// </summary>
    public void PauseAllSounds()
    {
        PauseSound();
        PauseSound2();
        PauseSound3();
    }

    /// <summary>
    /// Calls all four Continue methods. Each one resumes only if its own flag is set, so calling it
    /// without an earlier pause does nothing.
    /// </summary>
    public void ContinueAllSounds()
    {
        ContinueGeneralSound();
        ContinueSound();
        ContinueSound2();
        ContinueSound3();
    }

    /// <summary>
    /// AudioSource.Stop rewinds, so ContinueBackgroundMusicScreen afterwards starts the same clip
    /// from the beginning rather than resuming.
    /// </summary>
    public void StopBackgroundMusic()
    {
        backgroundMusicAudioSource.Stop();
    }

    /// <summary>
    /// Replays whatever clip is still assigned to the background source, using its current volume
    /// and loop settings, and only when sound is on.
    /// </summary>
    public void ContinueBackgroundMusicScreen()
    {
        if (GameManager.Instance.playerData.general.soundsEnabled)
        {
            backgroundMusicAudioSource.Play();
        }
    }

    /// <summary>
    /// Stops the general source and the three effect sources, but leaves the pause flags and the
    /// background music untouched.
    /// </summary>
    public void StopAllSound()
    {
        StopGeneralSound();
        StopSound();
        StopSound2();
        StopSound3();
    }

    /// <summary>
    /// Loads "party_music" from the Resources root rather than from a screen folder and makes it
    /// the looping background track. Nothing is loaded or changed when sound is off or the asset is
    /// missing.
    /// </summary>
    public void PlayPartyMusicScreen(float volume)
    {
        if (GameManager.Instance.playerData.general.soundsEnabled)
        {
            var bgClip = Resources.Load("party_music", typeof(AudioClip)) as AudioClip;
            if (bgClip != null)
            {
                backgroundMusicAudioSource.clip = bgClip;
                backgroundMusicAudioSource.loop = true;
                // The volume is relative, like in the other background methods: for example, 0.5
                // with musicVolume 0.6 gives 0.3.
                backgroundMusicAudioSource.volume = volume * GameManager.Instance.playerData.general.musicVolume;

                backgroundMusicAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// Fire-and-forget effect: it searches the screen clips, then the pipes clips, and plays the
    /// first match as a one-shot, so repeated calls overlap instead of replacing each other. An
    /// unknown name or disabled sound does nothing.
    /// </summary>
    public void PlaySound(string sound)
    {
        if (GameManager.Instance.playerData.general.soundsEnabled)
        {
            AudioClip soundClip = GetSound(sounds, sound);
            if (soundClip == null && pipeSounds != null)
            {
                //If sound not found check the pipes sounds
                soundClip = GetSound(pipeSounds, sound);
            }

            if (soundClip != null)
            {
                // PlayOneShot takes soundsVolume as a scale on the source's own volume, which this
                // class never changes for this source.
                soundsAudioSource.PlayOneShot(soundClip, GameManager.Instance.playerData.general.soundsVolume);
            }
        }
    }

    /// <summary>
    /// Searches only the general clips. The general source is restarted with the new clip, loop
    /// flag and soundsVolume, so any general clip already playing is cut off.
    /// </summary>
    public void PlayGeneralSound(string sound, bool loop = false)
    {
        if (GameManager.Instance.playerData.general.soundsEnabled)
        {
            AudioClip soundClip = GetSound(generalSounds, sound);
            if (soundClip != null)
            {
                soundsAudioGenerealSource.loop = loop;
                soundsAudioGenerealSource.clip = soundClip;
                soundsAudioGenerealSource.volume = GameManager.Instance.playerData.general.soundsVolume;
                soundsAudioGenerealSource.Play();
            }
        }
    }

    /// <summary>
    /// Stop rewinds the general source, so its pause flag alone no longer leads to a resume.
    /// </summary>
    public void StopGeneralSound()
    {
        soundsAudioGenerealSource.Stop();
    }


    /// <summary>
    /// Plays a replaceable clip on source 2, using the same screen-then-pipes lookup as PlaySound.
    /// Setting clip, loop and volume before Play means a new call cuts off the previous clip. The
    /// volume argument is a fraction of soundsVolume; for example, 0.5 with soundsVolume 0.8 gives
    /// 0.4.
    /// </summary>
    public void PlaySound2(string sound, bool loop = false, float delay = 0.0f, float volume = 1.0f)
    {
        if (GameManager.Instance.playerData.general.soundsEnabled)
        {
            AudioClip soundClip = GetSound(sounds, sound);
            if (soundClip == null && pipeSounds != null)
            {
                //If sound not found check the pipes sounds
                soundClip = GetSound(pipeSounds, sound);
            }

            if (soundClip != null)
            {
                soundsAudioSource2.clip = soundClip;
                soundsAudioSource2.loop = loop;
                soundsAudioSource2.volume = volume * GameManager.Instance.playerData.general.soundsVolume;
                // Only an exact zero delay plays at once; any other value, negative included, goes
                // through the coroutine.
                if (delay == 0.0f)
                {
                    soundsAudioSource2.Play();
                }
                else
                {
                    // The clip and loop flag are already on the source, so the coroutine only has
                    // to wait and then start it.
                    StartCoroutine(PlaySound2Delayed(delay));
                }
            }
        }
    }

    /// <summary>
    /// Same flow as PlaySound2 but on source 3, so two independent replaceable clips can run
    /// together. A miss in both loaded arrays leaves source 3 as it was.
    /// </summary>
    public void PlaySound3(string sound, bool loop = false, float delay = 0.0f, float volume = 1.0f)
    {
        if (GameManager.Instance.playerData.general.soundsEnabled)
        {
            AudioClip soundClip = GetSound(sounds, sound);
            if (soundClip == null && pipeSounds != null)
            {
                //If sound not found check the pipes sounds
                soundClip = GetSound(pipeSounds, sound);
            }

            if (soundClip != null)
            {
                soundsAudioSource3.clip = soundClip;
                soundsAudioSource3.loop = loop;
                soundsAudioSource3.volume = volume * GameManager.Instance.playerData.general.soundsVolume;
                if (delay == 0.0f)
                {
                    soundsAudioSource3.Play();
                }
                else
                {
                    StartCoroutine(PlaySound3Delayed(delay));
                }
            }
        }
    }

    /// <summary>
    /// Resumes the general source only if PauseGeneralSound paused it. The flag is cleared even
    /// when sound is off, so in that case the source stays paused and a later call won't try again.
    /// </summary>
    public void ContinueGeneralSound()
    {
        if (mSoundGeneral1IsPaused)
        {
            mSoundGeneral1IsPaused = false;
            if (GameManager.Instance.playerData.general.soundsEnabled)
            {
                soundsAudioGenerealSource.UnPause();
            }
        }
    }

    /// <summary>
    /// Resumes source 1 after PauseSound; because the source played one-shots, all of them continue
    /// together.
    /// </summary>
    public void ContinueSound()
    {
        if (mSound1IsPaused)
        {
            mSound1IsPaused = false;
            if (GameManager.Instance.playerData.general.soundsEnabled)
            {
                soundsAudioSource.UnPause();
            }
        }
    }

    /// <summary>
    /// Resumes source 2 only when its flag shows that PauseSound2 paused it.
    /// </summary>
    public void ContinueSound2()
    {
        if (mSound2IsPaused)
        {
            mSound2IsPaused = false;
            if (GameManager.Instance.playerData.general.soundsEnabled)
            {
                soundsAudioSource2.UnPause();
            }
        }
    }

    /// <summary>
    /// Resumes source 3 only when its flag shows that PauseSound3 paused it.
    /// </summary>
    public void ContinueSound3()
    {
        if (mSound3IsPaused)
        {
            mSound3IsPaused = false;
            if (GameManager.Instance.playerData.general.soundsEnabled)
            {
                soundsAudioSource3.UnPause();
            }
        }
    }


    /// <summary>
    /// Pauses and sets the flag only while the source is playing, so a stopped or idle source is
    /// never marked and Continue leaves it alone.
    /// </summary>
    public void PauseGeneralSound()
    {
        if (soundsAudioGenerealSource.isPlaying)
        {
            soundsAudioGenerealSource.Pause();
            mSoundGeneral1IsPaused = true;
        }
    }

    /// <summary>
    /// Pausing source 1 pauses every one-shot currently playing on it.
    /// </summary>
    public void PauseSound()
    {
        if (soundsAudioSource.isPlaying)
        {
            soundsAudioSource.Pause();
            mSound1IsPaused = true;
        }
    }

    /// <summary>
    /// Pauses source 2 and sets its flag only while it is playing.
    /// </summary>
    public void PauseSound2()
    {
        if (soundsAudioSource2.isPlaying)
        {
            soundsAudioSource2.Pause();
            mSound2IsPaused = true;
        }
    }

    /// <summary>
    /// Pauses source 3 and sets its flag only while it is playing.
    /// </summary>
    public void PauseSound3()
    {
        if (soundsAudioSource3.isPlaying)
        {
            soundsAudioSource3.Pause();
            mSound3IsPaused = true;
        }
    }

    /// <summary>
    /// Stops every one-shot that is playing on source 1.
    /// </summary>
    public void StopSound()
    {
        soundsAudioSource.Stop();
    }

    public void StopSound2()
    {
        soundsAudioSource2.Stop();
    }

    public void StopSound3()
    {
        soundsAudioSource3.Stop();
    }

    /// <summary>
    /// Waits delay seconds of scaled game time, then starts whatever clip source 2 holds at that
    /// moment. The volume becomes soundsVolume itself, with no further scaling.
    /// </summary>
    IEnumerator PlaySound2Delayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        soundsAudioSource2.volume = GameManager.Instance.playerData.general.soundsVolume;
        soundsAudioSource2.Play();
    }

    /// <summary>
    /// Waits delay seconds of scaled game time, then starts whatever clip source 3 holds at that
    /// moment at a volume of soundsVolume.
    /// </summary>
    IEnumerator PlaySound3Delayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        soundsAudioSource3.volume = GameManager.Instance.playerData.general.soundsVolume;
        soundsAudioSource3.Play();
    }

    /// <summary>
    /// Linear search returning the first clip whose name equals sound with ordinal, case-sensitive
    /// comparison. A null list or no match returns null, which every caller treats as "play
    /// nothing".
    /// </summary>
    AudioClip GetSound(AudioClip[] list, string sound)
    {
        AudioClip lSound = null;
        if (list != null)
        {
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].name == sound)
                {
                    lSound = list[i];
                    break;
                }
            }
        }

        return lSound;
    }

}
