/*
 * Defines forty-four event message kinds and converts each between the enum and its exact
 * upper-case name. EnumToString and StringToEnum are mirror tables: every member has one case in
 * each, so a name written by one reads back to the same member through the other. Unknown values
 * become an empty string and unknown text becomes ADD_ATTRIBUTES, so neither direction throws
 * except on a null string.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public static class EEventMessage
    {
        /// <summary>
        /// Members get implicit integers from 0 in declaration order, so ADD_ATTRIBUTES is 0 and is
        /// also default(Enum). Inserting or moving a member shifts the number of every member after
        /// it, while the names produced by EnumToString stay the same.
        /// </summary>
        public enum Enum
        {
            ADD_ATTRIBUTES,
            ADD_LEVELS,
            DELETE_ATTRIBUTES,
            DELETE_LEVELS,
            MOVE_ATTRIBUTES_DOWN,
            MOVE_ATTRIBUTES_UP,
            MOVE_LEVELS_DOWN,
            MOVE_LEVELS_UP,
            APRIORI_ATTRIBUTES,
            NEW_STUDY,
            CLOSE_STUDY,
            NEW_STUDY_NAME,
            NEW_QUESTION,
            RENAME_QUESTION,
            DELETE_QUESTIONS,
            NEW_LIST,
            RENAME_LIST,
            DELETE_LISTS,
            ADD_LIST_ITEMS,
            DELETE_LIST_ITEMS,
            MOVE_LIST_ITEMS_DOWN,
            MOVE_LIST_ITEMS_UP,
            CHANGE_LIST_ITEM_EXCLUSIVE,
            CHANGE_PARENT_LIST,
            UPDATED_LICENSE_INFO,
            NEW_QUOTA_CELL,
            RENAME_QUOTA_CELL,
            DELETE_QUOTA_CELLS,
            /// <summary>
            /// BEGIN_STUDY_CONVERSION_EVENTS and END_STUDY_CONVERSION_EVENTS enclose the members
            /// declared between them, giving that block a contiguous integer range. A member added
            /// between the two markers falls inside that range, and one added after
            /// END_STUDY_CONVERSION_EVENTS falls outside it.
            /// </summary>
            BEGIN_STUDY_CONVERSION_EVENTS,
            NEW_RESERVED_NAME_START,
            RENAME_PASSWORD_TO_START,
            ADD_START_QUESTION,
            CONVERT_PWD_FIELDS_BEFORE_6_2_0,
            CONVERT_PWD_FIELD_NAMES,
            CONVERT_QUOTA_MANAGER,
            CONVERT_QUOTA_NAME,
            CONVERT_ACBC_ATTRIBUTES,
            CONVERT_ACBC_CHECK_LEVEL_LIST_ITEM_EXCLUSIVE,
			CONVERT_ACA_STUDY,
			CONVERT_CBC_STUDY,
			CONVERT_CVA_STUDY,
            CONVERT_CUSTOM_JAVASCRIPT_VERIFY,
            CONVERT_PWD_FIELDS,
            END_STUDY_CONVERSION_EVENTS
        };

        /// <summary>
        /// A new member needs a case here and a matching one in StringToEnum. Without the case
        /// here, the value writes as an empty string, and that string then reads back as
        /// ADD_ATTRIBUTES.
        /// </summary>
        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ADD_ATTRIBUTES: return "ADD_ATTRIBUTES";
                case Enum.ADD_LEVELS: return "ADD_LEVELS";
                case Enum.DELETE_ATTRIBUTES: return "DELETE_ATTRIBUTES";
                case Enum.DELETE_LEVELS: return "DELETE_LEVELS";
                case Enum.MOVE_ATTRIBUTES_DOWN: return "MOVE_ATTRIBUTES_DOWN";
                case Enum.MOVE_ATTRIBUTES_UP: return "MOVE_ATTRIBUTES_UP";
                case Enum.MOVE_LEVELS_DOWN: return "MOVE_LEVELS_DOWN";
                case Enum.MOVE_LEVELS_UP: return "MOVE_LEVELS_UP";
                case Enum.APRIORI_ATTRIBUTES: return "APRIORI_ATTRIBUTES";
                case Enum.NEW_STUDY: return "NEW_STUDY";
                case Enum.CLOSE_STUDY: return "CLOSE_STUDY";
                case Enum.NEW_STUDY_NAME: return "NEW_STUDY_NAME";
                case Enum.NEW_QUESTION: return "NEW_QUESTION";
                case Enum.RENAME_QUESTION: return "RENAME_QUESTION";
                case Enum.DELETE_QUESTIONS: return "DELETE_QUESTIONS";
                case Enum.NEW_LIST: return "NEW_LIST";
                case Enum.RENAME_LIST: return "RENAME_LIST";
                case Enum.DELETE_LISTS: return "DELETE_LISTS";
                case Enum.ADD_LIST_ITEMS: return "ADD_LIST_ITEMS";
                case Enum.DELETE_LIST_ITEMS: return "DELETE_LIST_ITEMS";
                case Enum.MOVE_LIST_ITEMS_DOWN: return "MOVE_LIST_ITEMS_DOWN";
                case Enum.MOVE_LIST_ITEMS_UP: return "MOVE_LIST_ITEMS_UP";
                case Enum.CHANGE_LIST_ITEM_EXCLUSIVE: return "CHANGE_LIST_ITEM_EXCLUSIVE";
                case Enum.CHANGE_PARENT_LIST: return "CHANGE_PARENT_LIST";
                case Enum.UPDATED_LICENSE_INFO: return "UPDATED_LICENSE_INFO";
                case Enum.NEW_QUOTA_CELL: return "NEW_QUOTA_CELL";
                case Enum.RENAME_QUOTA_CELL: return "RENAME_QUOTA_CELL";
                case Enum.DELETE_QUOTA_CELLS: return "DELETE_QUOTA_CELLS";
                case Enum.BEGIN_STUDY_CONVERSION_EVENTS: return "BEGIN_STUDY_CONVERSION_EVENTS";
                case Enum.NEW_RESERVED_NAME_START: return "NEW_RESERVED_NAME_START";
                case Enum.RENAME_PASSWORD_TO_START: return "RENAME_PASSWORD_TO_START";
                case Enum.ADD_START_QUESTION: return "ADD_START_QUESTION";
                case Enum.CONVERT_PWD_FIELDS_BEFORE_6_2_0: return "CONVERT_PWD_FIELDS_BEFORE_6_2_0";
                case Enum.CONVERT_PWD_FIELD_NAMES: return "CONVERT_PWD_FIELD_NAMES";
                case Enum.CONVERT_QUOTA_MANAGER: return "CONVERT_QUOTA_MANAGER";
                case Enum.CONVERT_QUOTA_NAME: return "CONVERT_QUOTA_NAME";
                case Enum.CONVERT_ACBC_ATTRIBUTES: return "CONVERT_ACBC_ATTRIBUTES";
				case Enum.CONVERT_ACBC_CHECK_LEVEL_LIST_ITEM_EXCLUSIVE: return "CONVERT_ACBC_CHECK_LEVEL_LIST_ITEM_EXCLUSIVE";
				case Enum.CONVERT_ACA_STUDY: return "CONVERT_ACA_STUDY";
				case Enum.CONVERT_CBC_STUDY: return "CONVERT_CBC_STUDY";
				case Enum.CONVERT_CVA_STUDY: return "CONVERT_CVA_STUDY";
                case Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY: return "CONVERT_CUSTOM_JAVASCRIPT_VERIFY";
                case Enum.CONVERT_PWD_FIELDS: return "CONVERT_PWD_FIELDS";
                case Enum.END_STUDY_CONVERSION_EVENTS: return "END_STUDY_CONVERSION_EVENTS";
            }

            // Reached only by an integer cast to the enum that matches no member.
            return "";
        }

        /// <summary>
        /// Input is upper-cased before matching, so "close_study" resolves to CLOSE_STUDY; a null
        /// string throws from the ToUpper call.
        /// </summary>
        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ADD_ATTRIBUTES": return Enum.ADD_ATTRIBUTES;
                case "ADD_LEVELS": return Enum.ADD_LEVELS;
                case "DELETE_ATTRIBUTES": return Enum.DELETE_ATTRIBUTES;
                case "DELETE_LEVELS": return Enum.DELETE_LEVELS;
                case "MOVE_ATTRIBUTES_DOWN": return Enum.MOVE_ATTRIBUTES_DOWN;
                case "MOVE_ATTRIBUTES_UP": return Enum.MOVE_ATTRIBUTES_UP;
                case "MOVE_LEVELS_DOWN": return Enum.MOVE_LEVELS_DOWN;
                case "MOVE_LEVELS_UP": return Enum.MOVE_LEVELS_UP;
                case "APRIORI_ATTRIBUTES": return Enum.APRIORI_ATTRIBUTES;
                case "NEW_STUDY": return Enum.NEW_STUDY;
                case "CLOSE_STUDY": return Enum.CLOSE_STUDY;
                case "NEW_STUDY_NAME": return Enum.NEW_STUDY_NAME;
                case "NEW_QUESTION": return Enum.NEW_QUESTION;
                case "RENAME_QUESTION": return Enum.RENAME_QUESTION;
                case "DELETE_QUESTIONS": return Enum.DELETE_QUESTIONS;
                case "NEW_LIST": return Enum.NEW_LIST;
                case "RENAME_LIST": return Enum.RENAME_LIST;
                case "DELETE_LISTS": return Enum.DELETE_LISTS;
                case "ADD_LIST_ITEMS": return Enum.ADD_LIST_ITEMS;
                case "DELETE_LIST_ITEMS": return Enum.DELETE_LIST_ITEMS;
                case "MOVE_LIST_ITEMS_DOWN": return Enum.MOVE_LIST_ITEMS_DOWN;
                case "MOVE_LIST_ITEMS_UP": return Enum.MOVE_LIST_ITEMS_UP;
                case "CHANGE_LIST_ITEM_EXCLUSIVE": return Enum.CHANGE_LIST_ITEM_EXCLUSIVE;
                case "CHANGE_PARENT_LIST": return Enum.CHANGE_PARENT_LIST;
                case "UPDATED_LICENSE_INFO": return Enum.UPDATED_LICENSE_INFO;
                case "NEW_QUOTA_CELL": return Enum.NEW_QUOTA_CELL;
                case "RENAME_QUOTA_CELL": return Enum.RENAME_QUOTA_CELL;
                case "DELETE_QUOTA_CELLS": return Enum.DELETE_QUOTA_CELLS;
                case "BEGIN_STUDY_CONVERSION_EVENTS": return Enum.BEGIN_STUDY_CONVERSION_EVENTS;
                case "NEW_RESERVED_NAME_START": return Enum.NEW_RESERVED_NAME_START;
                case "RENAME_PASSWORD_TO_START": return Enum.RENAME_PASSWORD_TO_START;
                case "ADD_START_QUESTION": return Enum.ADD_START_QUESTION;
                case "CONVERT_PWD_FIELDS_BEFORE_6_2_0": return Enum.CONVERT_PWD_FIELDS_BEFORE_6_2_0;
                case "CONVERT_PWD_FIELD_NAMES": return Enum.CONVERT_PWD_FIELD_NAMES;
                case "CONVERT_QUOTA_MANAGER": return Enum.CONVERT_QUOTA_MANAGER;
                case "CONVERT_QUOTA_NAME": return Enum.CONVERT_QUOTA_NAME;
                case "CONVERT_ACBC_ATTRIBUTES": return Enum.CONVERT_ACBC_ATTRIBUTES;
				case "CONVERT_ACBC_CHECK_LEVEL_LIST_ITEM_EXCLUSIVE": return Enum.CONVERT_ACBC_CHECK_LEVEL_LIST_ITEM_EXCLUSIVE;
				case "CONVERT_ACA_STUDY": return Enum.CONVERT_ACA_STUDY;
				case "CONVERT_CBC_STUDY": return Enum.CONVERT_CBC_STUDY;
				case "CONVERT_CVA_STUDY": return Enum.CONVERT_CVA_STUDY;
                case "CONVERT_CUSTOM_JAVASCRIPT_VERIFY": return Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY;
                // Case order has no effect in a switch on strings, so listing
                // END_STUDY_CONVERSION_EVENTS before CONVERT_PWD_FIELDS here does not change any
                // result.
                case "END_STUDY_CONVERSION_EVENTS": return Enum.END_STUDY_CONVERSION_EVENTS;
                case "CONVERT_PWD_FIELDS": return Enum.CONVERT_PWD_FIELDS;
            }

            // Unmatched text, including the empty string that EnumToString gives for an unnamed
            // value, returns ADD_ATTRIBUTES, which cannot be told apart from a genuine
            // ADD_ATTRIBUTES name.
            return Enum.ADD_ATTRIBUTES;
        }
    }
}
