#pragma warning disable 1591

namespace STAmina.Droid {
    
    
    public partial class Resource {
        
        public class Layout {

            public const int abc_action_bar_title_item = 2130968576;

            public const int abc_action_bar_up_container = 2130968577;

            public const int abc_action_menu_item_layout = 2130968578;

            public const int abc_action_menu_layout = 2130968579;

            public const int abc_action_mode_bar = 2130968580;

            public const int abc_action_mode_close_item_material = 2130968581;

            public const int abc_activity_chooser_view = 2130968582;

            public const int abc_activity_chooser_view_list_item = 2130968583;

            public const int abc_alert_dialog_button_bar_material = 2130968584;

            public const int abc_alert_dialog_material = 2130968585;

            public const int abc_alert_dialog_title_material = 2130968586;

            public const int abc_cascading_menu_item_layout = 2130968587;

            public const int abc_dialog_title_material = 2130968588;

            public const int abc_expanded_menu_layout = 2130968589;

            public const int abc_list_menu_item_checkbox = 2130968590;

            public const int abc_list_menu_item_icon = 2130968591;

            public const int abc_list_menu_item_layout = 2130968592;

            public const int abc_list_menu_item_radio = 2130968593;

            public const int abc_popup_menu_header_item_layout = 2130968594;

            public const int abc_popup_menu_item_layout = 2130968595;

            public const int abc_screen_content_include = 2130968596;

            public const int abc_screen_simple = 2130968597;

            public const int abc_screen_simple_overlay_action_mode = 2130968598;

            public const int abc_screen_toolbar = 2130968599;

            public const int abc_search_dropdown_item_icons_2line = 2130968600;

            public const int abc_search_view = 2130968601;

            public const int abc_select_dialog_material = 2130968602;

            public const int abc_tooltip = 2130968603;

            public const int browser_actions_context_menu_page = 2130968604;

            public const int browser_actions_context_menu_row = 2130968605;

            public const int design_bottom_navigation_item = 2130968606;

            public const int design_bottom_sheet_dialog = 2130968607;

            public const int design_layout_snackbar = 2130968608;

            public const int design_layout_snackbar_include = 2130968609;

            public const int design_layout_tab_icon = 2130968610;

            public const int design_layout_tab_text = 2130968611;

            public const int design_menu_item_action_area = 2130968612;

            public const int design_navigation_item = 2130968613;

            public const int design_navigation_item_header = 2130968614;

            public const int design_navigation_item_separator = 2130968615;

            public const int design_navigation_item_subheader = 2130968616;

            public const int design_navigation_menu = 2130968617;

            public const int design_navigation_menu_item = 2130968618;

            public const int design_text_input_password_icon = 2130968619;

            public const int dialog_numberpicker = 2130968620;

            public const int dialog_timepicker = 2130968621;

            public const int fragment_addco2table = 2130968622;

            public const int fragment_addcustomtable = 2130968623;

            public const int fragment_addmixtable = 2130968624;

            public const int fragment_addo2table = 2130968625;

            public const int fragment_addwonkatable = 2130968626;

            public const int fragment_menu = 2130968627;

            public const int fragment_preview = 2130968628;

            public const int listitem_addtablecustom = 2130968629;

            public const int listitem_history = 2130968630;

            public const int listitem_historyheader = 2130968631;

            public const int listitem_menu = 2130968632;

            public const int listitem_notification = 2130968633;

            public const int listitem_notificationheader = 2130968634;

            public const int listitem_personalbest = 2130968635;

            public const int listitem_tabledetails = 2130968636;

            public const int listitem_tables = 2130968637;

            public const int listitem_tabletype = 2130968638;

            public const int loading = 2130968639;

            public const int loadingimage = 2130968640;

            public const int loadingprogress = 2130968641;

            public const int mtrl_layout_snackbar = 2130968642;

            public const int mtrl_layout_snackbar_include = 2130968643;

            public const int notification_action = 2130968644;

            public const int notification_action_tombstone = 2130968645;

            public const int notification_media_action = 2130968646;

            public const int notification_media_cancel_action = 2130968647;

            public const int notification_template_big_media = 2130968648;

            public const int notification_template_big_media_custom = 2130968649;

            public const int notification_template_big_media_narrow = 2130968650;

            public const int notification_template_big_media_narrow_custom = 2130968651;

            public const int notification_template_custom_big = 2130968652;

            public const int notification_template_icon_group = 2130968653;

            public const int notification_template_lines_media = 2130968654;

            public const int notification_template_media = 2130968655;

            public const int notification_template_media_custom = 2130968656;

            public const int notification_template_part_chronometer = 2130968657;

            public const int notification_template_part_time = 2130968658;

            public const int select_dialog_item_material = 2130968659;

            public const int select_dialog_multichoice_material = 2130968660;

            public const int select_dialog_singlechoice_material = 2130968661;

            public const int SpinnerControl = 2130968662;

            public const int SplashScreen = 2130968663;

            public const int support_simple_spinner_dropdown_item = 2130968664;

            public const int tab_about = 2130968665;

            public const int tab_generate = 2130968666;

            public const int tab_history = 2130968667;

            public const int tab_notifications = 2130968668;

            public const int tab_personalbest = 2130968669;

            public const int tab_settings = 2130968670;

            public const int tab_statistics = 2130968671;

            public const int tab_tables = 2130968672;

            public const int tab_tabletype = 2130968673;

            public const int view_addnotification = 2130968674;

            public const int view_exercise = 2130968675;

            public const int view_license = 2130968676;

            public const int view_main = 2130968677;

            public const int view_personalbestexercise = 2130968678;

            public const int view_table = 2130968679;
            
            static Layout() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public class Menu {

            public const int ActionBarHistoryMenu = 2131755008;

            public const int ActionBarPersonalBestMenu = 2131755009;

            public const int ActionBarTablesMenu = 2131755010;

            public const int AddNotificationMenu = 2131755011;

            public const int AddTableMenu = 2131755012;

            public const int ContextMenu_History = 2131755013;

            public const int TablesViewMenu = 2131755014;

            public const int TableViewMenu = 2131755015;
            
            static Menu() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public class Mipmap {

            public const int ic_launcher = 2130903040;

            public const int ic_launcher_round = 2130903041;
            
            static Mipmap() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Mipmap() {
            }
        }
        
        public class String {

            public const int ApplicationName = 2131296343;

            public const int History = 2131296340;

            public const int PersonalBest = 2131296341;

            public const int Statistics = 2131296342;

            public const int Tables = 2131296339;

            public const int abc_action_bar_home_description = 2131296282;

            public const int abc_action_bar_up_description = 2131296283;

            public const int abc_action_menu_overflow_description = 2131296284;

            public const int abc_action_mode_done = 2131296285;

            public const int abc_activity_chooser_view_see_all = 2131296286;

            public const int abc_activitychooserview_choose_application = 2131296287;

            public const int abc_capital_off = 2131296288;

            public const int abc_capital_on = 2131296289;

            public const int abc_font_family_body_1_material = 2131296310;

            public const int abc_font_family_body_2_material = 2131296311;

            public const int abc_font_family_button_material = 2131296312;

            public const int abc_font_family_caption_material = 2131296313;

            public const int abc_font_family_display_1_material = 2131296314;

            public const int abc_font_family_display_2_material = 2131296315;

            public const int abc_font_family_display_3_material = 2131296316;

            public const int abc_font_family_display_4_material = 2131296317;

            public const int abc_font_family_headline_material = 2131296318;

            public const int abc_font_family_menu_material = 2131296319;

            public const int abc_font_family_subhead_material = 2131296320;

            public const int abc_font_family_title_material = 2131296321;

            public const int abc_menu_alt_shortcut_label = 2131296290;

            public const int abc_menu_ctrl_shortcut_label = 2131296291;

            public const int abc_menu_delete_shortcut_label = 2131296292;

            public const int abc_menu_enter_shortcut_label = 2131296293;

            public const int abc_menu_function_shortcut_label = 2131296294;

            public const int abc_menu_meta_shortcut_label = 2131296295;

            public const int abc_menu_shift_shortcut_label = 2131296296;

            public const int abc_menu_space_shortcut_label = 2131296297;

            public const int abc_menu_sym_shortcut_label = 2131296298;

            public const int abc_prepend_shortcut_label = 2131296299;

            public const int abc_search_hint = 2131296300;

            public const int abc_searchview_description_clear = 2131296301;

            public const int abc_searchview_description_query = 2131296302;

            public const int abc_searchview_description_search = 2131296303;

            public const int abc_searchview_description_submit = 2131296304;

            public const int abc_searchview_description_voice = 2131296305;

            public const int abc_shareactionprovider_share_with = 2131296306;

            public const int abc_shareactionprovider_share_with_application = 2131296307;

            public const int abc_toolbar_collapse_description = 2131296308;

            public const int appbar_scrolling_view_behavior = 2131296322;

            public const int bottom_sheet_behavior = 2131296323;

            public const int character_counter_content_description = 2131296324;

            public const int character_counter_pattern = 2131296325;

            public const int common_google_play_services_enable_button = 2131296265;

            public const int common_google_play_services_enable_text = 2131296266;

            public const int common_google_play_services_enable_title = 2131296267;

            public const int common_google_play_services_install_button = 2131296268;

            public const int common_google_play_services_install_text = 2131296269;

            public const int common_google_play_services_install_title = 2131296270;

            public const int common_google_play_services_notification_channel_name = 2131296271;

            public const int common_google_play_services_notification_ticker = 2131296272;

            public const int common_google_play_services_unknown_issue = 2131296264;

            public const int common_google_play_services_unsupported_text = 2131296273;

            public const int common_google_play_services_update_button = 2131296274;

            public const int common_google_play_services_update_text = 2131296275;

            public const int common_google_play_services_update_title = 2131296276;

            public const int common_google_play_services_updating_text = 2131296277;

            public const int common_google_play_services_wear_update_text = 2131296278;

            public const int common_open_on_phone = 2131296279;

            public const int common_signin_button_text = 2131296280;

            public const int common_signin_button_text_long = 2131296281;

            public const int default_web_client_id = 2131296258;

            public const int drawer_close = 2131296345;

            public const int drawer_open = 2131296344;

            public const int fab_scroll_shrink_grow_autohide_behavior = 2131296337;

            public const int fab_transformation_scrim_behavior = 2131296326;

            public const int fab_transformation_sheet_behavior = 2131296327;

            public const int firebase_database_url = 2131296259;

            public const int gcm_defaultSenderId = 2131296256;

            public const int google_api_key = 2131296260;

            public const int google_app_id = 2131296257;

            public const int google_crash_reporting_api_key = 2131296261;

            public const int google_storage_bucket = 2131296262;

            public const int hide_bottom_view_on_scroll_behavior = 2131296328;

            public const int left_arrow = 2131296346;

            public const int library_name = 2131296336;

            public const int mtrl_chip_close_icon_content_description = 2131296329;

            public const int password_toggle_content_description = 2131296330;

            public const int path_password_eye = 2131296331;

            public const int path_password_eye_mask_strike_through = 2131296332;

            public const int path_password_eye_mask_visible = 2131296333;

            public const int path_password_strike_through = 2131296334;

            public const int project_id = 2131296263;

            public const int search_menu_title = 2131296309;

            public const int share_icon = 2131296347;

            public const int status_bar_notification_info_overflow = 2131296335;

            public const int view_scroll_translation_autohide_behavior = 2131296338;
            
            static String() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
