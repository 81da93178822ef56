-- Master-data schema: the tables and columns the client's repositories (Model/MasterDataRepository.cs) and DAOs query.
-- The game server hands out an SQLite database made from this file, holding the rows its player state refers to.
-- Rows flagged del_flag = 1 are left out by the queries.

CREATE TABLE `m_area` (
    `m_area_id` INTEGER,
    `m_fes_id` INTEGER,
    `m_revival_fes_id` INTEGER,
    `area_category` TEXT,
    `weekly_type` INTEGER,
    `area_name` TEXT,
    `max_none_bonus_battle_count` INTEGER,
    `bonus_battle_appear_rate` INTEGER,
    `wave_encount_battle_rate` INTEGER,
    `start_date` TEXT,
    `end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_area_stage` (
    `m_area_stage_id` INTEGER,
    `m_area_id` INTEGER,
    `stage_type` TEXT,
    `stage_name` TEXT,
    `release_rank` INTEGER,
    `condition_description` TEXT,
    `stamina_cost` INTEGER,
    `icon_file_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_background` (
    `m_background_id` INTEGER,
    `m_background_group_id` INTEGER,
    `name` TEXT,
    `background_file_name` TEXT,
    `description` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_background_group` (
    `m_background_group_id` INTEGER,
    `name` TEXT,
    `background_file_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_battle` (
    `m_battle_id` INTEGER,
    `m_area_stage_id` INTEGER,
    `battle_name` TEXT,
    `background_file_name` TEXT,
    `m_card_id` INTEGER,
    `display_limit_break_flag` INTEGER,
    `comment` TEXT,
    `battle_type` TEXT,
    `intimacy_exp` INTEGER,
    `bonus_battle_point_rate` INTEGER,
    `play_limit_minutes` INTEGER,
    `appeal_m_item_id_list` TEXT,
    `start_date` TEXT,
    `end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_battle_enemy` (
    `m_battle_enemy_id` INTEGER,
    `m_battle_id` INTEGER,
    `enemy_level` INTEGER,
    `enemy_name` TEXT,
    `color` TEXT,
    `m_chara_id` INTEGER,
    `m_card_id` INTEGER,
    `display_limit_break_flag` INTEGER,
    `hurdle` INTEGER,
    `point` INTEGER,
    `clear_encount_m_battle_id` INTEGER,
    `clear_encount_rate` INTEGER,
    `reg_date` TEXT,
    `update_time` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_bgm` (
    `m_bgm_id` INTEGER,
    `bgm_file_name` TEXT,
    `image_file_name` TEXT,
    `description` TEXT,
    `play_length` TEXT,
    `free_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card` (
    `m_card_id` INTEGER,
    `color` TEXT,
    `card_name` TEXT,
    `card_exp_id` INTEGER,
    `m_chara_id` INTEGER,
    `m_card_skill_id` INTEGER,
    `rare` TEXT,
    `m_card_tree_id` INTEGER,
    `specify_icon_type` TEXT,
    `awoken_change_flag` INTEGER,
    `m_card_param_id` INTEGER,
    `specify_display_start_date` TEXT,
    `specify_display_end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_exp` (
    `m_card_exp_id` INTEGER,
    `card_exp_id` INTEGER,
    `card_level` INTEGER,
    `need_exp` INTEGER,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_layout` (
    `m_card_layout_id` INTEGER,
    `m_card_id` INTEGER,
    `limit_break_flag` INTEGER,
    `face_pos_x` INTEGER,
    `face_pos_y` INTEGER,
    `body_pos_x` INTEGER,
    `body_pos_y` INTEGER,
    `face_size` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_link_skill` (
    `m_card_link_skill_id` INTEGER,
    `skill_type` TEXT,
    `skill_name` TEXT,
    `description` TEXT,
    `effect_comment` TEXT,
    `color` TEXT,
    `effect` INTEGER,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_link_skill_condition` (
    `m_card_link_skill_condition_id` INTEGER,
    `m_card_link_skill_id` INTEGER,
    `m_chara_id` INTEGER,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_param_detail` (
    `m_card_param_detail_id` INTEGER,
    `m_card_param_id` INTEGER,
    `evolve_count` INTEGER,
    `min_params` TEXT,
    `max_params` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_rare` (
    `m_card_rare_id` INTEGER,
    `rare` TEXT,
    `base_price` INTEGER,
    `max_level` INTEGER,
    `max_limit_break` INTEGER,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_skill` (
    `m_card_skill_id` INTEGER,
    `name` TEXT,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_skill_level` (
    `m_card_skill_level_id` INTEGER,
    `m_card_skill_id` INTEGER,
    `skill_level` INTEGER,
    `skill_type` TEXT,
    `color` TEXT,
    `effect` INTEGER,
    `description` TEXT,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_tree` (
    `m_card_tree_id` INTEGER,
    `m_card_tree_pattern_id` INTEGER,
    `m_card_tree_bonus_id` INTEGER,
    `total_give_params` TEXT,
    `description` TEXT,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_tree_bonus` (
    `tree_id` INTEGER,
    `node_id` INTEGER,
    `give_params` TEXT,
    `card_level` INTEGER,
    `bonus_cost_id` INTEGER,
    `icon_file_name` TEXT,
    `tree_bonus_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_tree_bonus_cost` (
    `cost_type` TEXT,
    `cost_id` INTEGER,
    `cost_count` INTEGER,
    `bonus_cost_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_tree_bonus_each_card` (
    `m_card_tree_bonus_each_card_id` INTEGER,
    `m_card_id` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `m_card_tree_pattern_node_release_condition_id` INTEGER,
    `card_level` INTEGER,
    `bonus_cost_id` INTEGER,
    `icon_file_name` TEXT,
    `node_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_tree_pattern_node` (
    `m_card_tree_pattern_node_id` INTEGER,
    `m_card_tree_pattern_id` INTEGER,
    `node_id` INTEGER,
    `depth` INTEGER,
    `parent_node_id` INTEGER,
    `m_card_tree_pattern_node_release_condition_id` INTEGER,
    `description` TEXT,
    `x` INTEGER,
    `y` INTEGER,
    `reg_date` TEXT,
    `update_date` TEXT,
    `card_level` INTEGER,
    `opened_flag` INTEGER,
    `selectable_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_card_tree_pattern_node_release_condition` (
    `release_condition_type` TEXT,
    `release_condition_value` INTEGER,
    `m_card_tree_pattern_node_release_condition_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_chara` (
    `m_chara_id` INTEGER,
    `chara_group_type` TEXT,
    `chara_type` TEXT,
    `chara_name` TEXT,
    `short_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_chara_costume` (
    `m_chara_id` INTEGER,
    `m_costume_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_chara_detail` (
    `m_chara_detail_id` INTEGER,
    `m_chara_id` INTEGER,
    `display_m_card_id` INTEGER,
    `first_name` TEXT,
    `last_name` TEXT,
    `ruby_first_name` TEXT,
    `ruby_last_name` TEXT,
    `chara_voice` TEXT,
    `race` TEXT,
    `age` TEXT,
    `birthday` TEXT,
    `height` TEXT,
    `weight` TEXT,
    `job` TEXT,
    `favorite` TEXT,
    `dislikes` TEXT,
    `description` TEXT,
    `group_name` TEXT,
    `intro_chara_id_01` INTEGER,
    `intro_comment_01` TEXT,
    `intro_chara_id_02` INTEGER,
    `intro_comment_02` TEXT,
    `intro_chara_id_03` INTEGER,
    `intro_comment_03` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_chara_intimacy_bonus` (
    `m_chara_intimacy_bonus_id` INTEGER,
    `m_chara_id` INTEGER,
    `condition_intimacy` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `description` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_chara_voice` (
    `m_chara_voice_id` INTEGER,
    `m_chara_id` INTEGER,
    `m_voice_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_chara_voice_condition` (
    `m_chara_voice_condition_id` INTEGER,
    `m_chara_voice_id` INTEGER,
    `condition_type` TEXT,
    `condition_value` TEXT,
    `description` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_client_voice` (
    `m_client_voice_id` INTEGER,
    `m_chara_id` INTEGER,
    `category_type` TEXT,
    `comment` TEXT,
    `voice_file_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_costume` (
    `m_costume_id` INTEGER,
    `body_mode_id` INTEGER,
    `state_mode_id` INTEGER,
    `model_file_name` TEXT,
    `description` TEXT,
    `m_chara_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_deck_skill` (
    `m_deck_skill_id` INTEGER,
    `m_fes_id` INTEGER,
    `m_chara_id` INTEGER,
    `count` INTEGER,
    `effect` INTEGER,
    `effect_type` TEXT,
    `skill_name` TEXT,
    `skill_comment` TEXT,
    `effect_comment` TEXT,
    `start_date` TEXT,
    `end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_exchange_shop` (
    `m_exchange_shop_id` INTEGER,
    `m_exchange_shop_group_id` INTEGER,
    `display_type` TEXT,
    `category_type` TEXT,
    `condition_type` TEXT,
    `condition_id` INTEGER,
    `cost_type` TEXT,
    `cost_count` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `name` TEXT,
    `description` TEXT,
    `limit_count` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_fes` (
    `m_fes_id` INTEGER,
    `m_chara_id` INTEGER,
    `fes_type` TEXT,
    `name` TEXT,
    `appeal_m_card_id_list` TEXT,
    `story_line` TEXT,
    `prologue_flag` INTEGER,
    `start_date` TEXT,
    `play_start_date` TEXT,
    `play_end_date` TEXT,
    `end_date` TEXT,
    `isRevival` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_fes_point_bonus` (
    `m_fes_point_bonus_id` INTEGER,
    `m_fes_id` INTEGER,
    `need_point` INTEGER,
    `loop_flag` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `new_flag` INTEGER,
    `IsLast` INTEGER,
    `fes_point_bonus_id` INTEGER,
    `m_revival_fes_point_bonus_id` INTEGER,
    `m_revival_fes_id` INTEGER,
    `bonus_finish_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_fes_ranking_bonus` (
    `m_fes_ranking_bonus_id` INTEGER,
    `m_fes_id` INTEGER,
    `rank_min` INTEGER,
    `rank_max` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `new_flag` INTEGER,
    `IsLast` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_fes_tower_level_bonus` (
    `m_fes_tower_level_bonus_id` INTEGER,
    `m_fes_tower_level_id` INTEGER,
    `receive_comment` TEXT,
    `start_date` TEXT,
    `end_date` TEXT,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `new_flag` INTEGER,
    `IsLast` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_glory` (
    `m_glory_id` INTEGER,
    `display_type` TEXT,
    `name` TEXT,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `priority` INTEGER,
    `condition_description` TEXT,
    `IsSetToMain` INTEGER,
    `IsSetToSub` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_hakoniwa_rank` (
    `m_hakoniwa_rank_id` INTEGER,
    `m_hakoniwa_id` INTEGER,
    `rank` TEXT,
    `need_score` INTEGER,
    `start_date` TEXT,
    `end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_hakoniwa_rank_bonus` (
    `m_hakoniwa_rank_bonus_id` INTEGER,
    `m_hakoniwa_id` INTEGER,
    `rank` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `rate` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_hakoniwa_script` (
    `m_hakoniwa_script_id` INTEGER,
    `m_hakoniwa_id` INTEGER,
    `talk_type` TEXT,
    `talk_member` TEXT,
    `script_file_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_illust` (
    `m_illust_id` INTEGER,
    `illust_file_name` TEXT,
    `description` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_item` (
    `m_item_id` INTEGER,
    `item_category` TEXT,
    `item_type` TEXT,
    `event_type` TEXT,
    `item_name` TEXT,
    `description` TEXT,
    `effect` INTEGER,
    `link_name` TEXT,
    `link_scheme` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_login_bonus_item` (
    `m_login_bonus_item_id` INTEGER,
    `m_login_bonus_id` INTEGER,
    `m_card_id` INTEGER,
    `display_limit_break_flag` INTEGER,
    `m_chara_id` INTEGER,
    `clear_login_count` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `voice_file_name` TEXT,
    `chara_name` TEXT,
    `comment` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_mission` (
    `m_mission_id` INTEGER,
    `m_mission_group_id` INTEGER,
    `name` TEXT,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `url_scheme` TEXT,
    `link_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_mission_condition` (
    `m_mission_condition_id` INTEGER,
    `condition_type` TEXT,
    `condition_id` INTEGER,
    `condition_rare` TEXT,
    `condition_num` INTEGER,
    `max_count` INTEGER,
    `description` TEXT,
    `start_date` TEXT,
    `end_date` TEXT,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_mission_detail` (
    `m_mission_detail_id` INTEGER,
    `m_mission_id` INTEGER,
    `m_mission_condition_id` INTEGER,
    `need_count` INTEGER,
    `description` TEXT,
    `reg_date` TEXT,
    `update_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_mission_group` (
    `m_mission_group_id` INTEGER,
    `name` TEXT,
    `short_name` TEXT,
    `m_card_id` INTEGER,
    `display_limit_break_flag` INTEGER,
    `chara_name` TEXT,
    `comment` TEXT,
    `background_file_name` TEXT,
    `image_file_name` TEXT,
    `start_date` TEXT,
    `end_date` TEXT,
    `display_type` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_movie` (
    `m_movie_id` INTEGER,
    `title` TEXT,
    `movie_file_name` TEXT,
    `local_file_flag` INTEGER,
    `free_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_player_rank` (
    `rank` INTEGER,
    `need_exp` INTEGER,
    `max_ap` INTEGER,
    `max_bp` INTEGER,
    `max_friend` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_quest` (
    `m_quest_id` INTEGER,
    `quest_name` TEXT,
    `slim_quest_name` TEXT,
    `background_file_name` TEXT,
    `display_limit_break_flag` INTEGER,
    `card_comment` TEXT,
    `m_card_id` INTEGER,
    `m_area_stage_id` INTEGER,
    `m_quest_building_id` INTEGER,
    `appeal_m_item_id_list` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_quest_building` (
    `m_quest_building_id` INTEGER,
    `main_type_name` TEXT,
    `sub_type_name` TEXT,
    `stand_object_flag` INTEGER,
    `sidewalk_flag` INTEGER,
    `common_ground_flag` INTEGER,
    `common_sky_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_quest_mission` (
    `m_quest_mission_id` INTEGER,
    `m_area_id` INTEGER,
    `stage_type` TEXT,
    `m_quest_id` INTEGER,
    `number` INTEGER,
    `mission_type` TEXT,
    `m_quest_mission_condition_id` INTEGER,
    `condition_id` INTEGER,
    `condition_value` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `clear_status` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_quest_mission_complete_bonus` (
    `m_quest_id` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_quest_mission_condition` (
    `m_quest_mission_condition_id` INTEGER,
    `description` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_quest_mission_condition_detail` (
    `m_quest_mission_detail_id` INTEGER,
    `m_quest_mission_condition_id` INTEGER,
    `condition_type` TEXT,
    `condition_id` INTEGER,
    `condition_count` INTEGER,
    `detail` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_revival_fes` (
    `m_revival_fes_id` INTEGER,
    `original_m_fes_id` INTEGER,
    `appeal_m_card_id_list` TEXT,
    `name` TEXT,
    `story_line` TEXT,
    `cost_type` TEXT,
    `cost_id` INTEGER,
    `cost_count` INTEGER,
    `play_limit_hour` INTEGER,
    `start_date` TEXT,
    `end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_revival_fes_point_bonus` (
    `fes_point_bonus_id` INTEGER,
    `m_fes_point_bonus_id` INTEGER,
    `m_revival_fes_point_bonus_id` INTEGER,
    `m_fes_id` INTEGER,
    `m_revival_fes_id` INTEGER,
    `need_point` INTEGER,
    `loop_flag` INTEGER,
    `bonus_finish_flag` INTEGER,
    `give_type` TEXT,
    `give_id` INTEGER,
    `give_count` INTEGER,
    `new_flag` INTEGER,
    `IsLast` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_story` (
    `m_story_id` INTEGER,
    `m_story_route_id` INTEGER,
    `script_file_name` TEXT,
    `name` TEXT,
    `title` TEXT,
    `story_number` INTEGER,
    `route_finish_flag` INTEGER,
    `full_voice_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_story_route` (
    `m_story_route_id` INTEGER,
    `m_story_stage_id` INTEGER,
    `m_chara_id` INTEGER,
    `condition_intimacy` INTEGER,
    `name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_story_series` (
    `m_story_series_id` INTEGER,
    `name` TEXT,
    `condition_series_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_story_stage` (
    `m_story_stage_id` INTEGER,
    `m_story_series_id` INTEGER,
    `stage_type` TEXT,
    `name` TEXT,
    `condition_stage_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_sub_story` (
    `m_sub_story_id` INTEGER,
    `m_sub_story_route_id` INTEGER,
    `story_number` INTEGER,
    `name` TEXT,
    `title` TEXT,
    `script_file_name` TEXT,
    `use_key_flag` INTEGER,
    `route_finish_flag` INTEGER,
    `condition_description` TEXT,
    `full_voice_flag` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_sub_story_route` (
    `m_sub_story_route_id` INTEGER,
    `m_sub_story_series_id` INTEGER,
    `name` TEXT,
    `m_chara_id` INTEGER,
    `m_fes_id` INTEGER,
    `condition_intimacy` INTEGER,
    `start_date` TEXT,
    `end_date` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_sub_story_series` (
    `m_sub_story_series_id` INTEGER,
    `name` TEXT,
    `series_type` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_title_voice` (
    `m_title_voice_id` INTEGER,
    `m_chara_id` INTEGER,
    `m_voice_id` INTEGER,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_voice` (
    `m_voice_id` INTEGER,
    `motion_id` INTEGER,
    `title` TEXT,
    `comment` TEXT,
    `voice_file_name` TEXT,
    `display_flag` INTEGER,
    `motion_file_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE `m_voice_motion` (
    `m_voice_motion_id` INTEGER,
    `m_voice_id` INTEGER,
    `m_costume_id` INTEGER,
    `motion_file_name` TEXT,
    `del_flag` INTEGER NOT NULL DEFAULT 0
);

