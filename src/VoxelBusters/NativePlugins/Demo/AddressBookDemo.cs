/*
 * Holds contact-list layout and data: a column width, rows of 150, at most 50 contacts rendered,
 * their details and pictures, and a scroll view.
 */
using VoxelBusters.Utility;
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
    public class AddressBookDemo : NPDisabledFeatureDemo
    {
        #region Fields

        private float m_eachColumnWidth;
        private float m_eachRowHeight         = 150f;
        private int m_maxContactsToRender     = 50;
        private AddressBookContact[] m_contactsInfo;
        private UnityEngine.Texture[] m_contactPictures;

        private GUIScrollView m_contactsScrollView;

        #endregion
    }
}
