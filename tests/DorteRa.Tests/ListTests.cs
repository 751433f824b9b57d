/*
 * Tests the list and option containers: a station's Option dictionary and the events it raises,
 * BindingListEx's rules for rejecting and vetoing items along with its extended change events, and
 * SortableBindingList's property sort, which stays in force for later adds. The assembly runs its
 * tests one at a time, so no test changes the process-wide current folder that Scratch switches
 * while another test is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorteRa.Core;
using DorteRa.Core.Radio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorteRa.Tests
{
    public class ListTests
    {
        [Fact]
        public void StationOptionRaisesEachChangeWithItsKey()
        {
            var station = new RadioView.RadioStation("TBSラジオ");
            var geter = new BeldevelProgramGeterPlugin();
            // Option is indexed by the plugin object, but its events report the key as the GUID of
            // the plugin's type, so the expected strings are built from this value.
            var guid = geter.GetType().GUID;
            var seen = new List<string>();
            station.Option.DictionaryChanged += (s, e) => seen.Add(e.Type + ":" + e.Key);

            // The first set on a key raises ItemAdded. A second set on the same key raises
            // ItemChanged, not another add.
            station.Option[geter] = "TBS-RADIO";
            station.Option[geter] = "ABC-RADIO";
            Assert.Equal("ABC-RADIO", station.Option[geter]);
            // Remove returns true only while the key is present. The second call returns false and
            // raises no event, since the expected list holds a single ItemRemoved. Reading a
            // missing key gives null rather than throwing.
            Assert.True(station.Option.Remove(geter));
            Assert.False(station.Option.Remove(geter));
            Assert.Null(station.Option[geter]);
            // Clear is reported as one event whose key is Guid.Empty.
            station.Option.Clear();

            Assert.Equal(new[] {
                "ItemAdded:" + guid, "ItemChanged:" + guid, "ItemRemoved:" + guid, "Clear:" + Guid.Empty }, seen);
        }

        [Fact]
        public void BindingListExRejectsDuplicatesNullsAndVetoedItems()
        {
            // With both flags false, an item equal to one already in the list throws
            // ArgumentException, and null throws ArgumentNullException.
            var list = new BindingListEx<string>(false, false);
            list.Add("a");
            Assert.Throws<ArgumentException>(() => list.Add("a"));
            Assert.Throws<ArgumentNullException>(() => list.Add(null));

            // A handler that sets Cancel makes Add skip the item without an exception, so "vetoed"
            // never reaches the list.
            list.ItemAdding += (s, e) => e.Cancel = e.Item == "vetoed";
            list.Add("vetoed");
            list.Add("b");
            Assert.Equal(new[] { "a", "b" }, list.ToArray());
        }

        [Fact]
        public void BindingListExReportsTheOldItemOnReplaceAndDelete()
        {
            var list = new BindingListEx<string>(new[] { "a", "b" });
            var events = new List<ListChangedExEventArgs<string>>();
            // The handler is attached after construction, so the two starting items raise no
            // events here.
            list.ListChangedEx += (s, e) => events.Add(e);

            // Replacing an item raises ItemChanged with both the new and the old item. RemoveAt
            // raises ItemDeleted with the removed item and its former index in NewIndex.
            list[0] = "c";
            list.RemoveAt(1);

            Assert.Equal(ListChangedType.ItemChanged, events[0].ListChangedType);
            Assert.Equal("c", events[0].Item);
            Assert.Equal("a", events[0].OldItem);
            Assert.Equal(ListChangedType.ItemDeleted, events[1].ListChangedType);
            Assert.Equal("b", events[1].Item);
            Assert.Equal(1, events[1].NewIndex);
        }

        [Fact]
        public void SortableBindingListSortsByPropertyAndResortsAfterAdd()
        {
            var list = new SortableBindingList<RadioProgram>();
            list.Add(new RadioProgram { Title = "b" });
            list.Add(new RadioProgram { Title = "c" });
            // After ApplySort, each later Add inserts into sorted order. Under Descending, "a"
            // goes to the end and "d" to the front, which gives d, c, b, a.
            list.ApplySort("Title", ListSortDirection.Descending);
            list.Add(new RadioProgram { Title = "a" });
            list.Add(new RadioProgram { Title = "d" });

            Assert.Equal(new[] { "d", "c", "b", "a" }, list.ToList().ConvertAll(p => p.Title));
            // An unknown property name throws ArgumentException.
            Assert.Throws<ArgumentException>(() => list.ApplySort("Nothing", ListSortDirection.Ascending));
        }
    }
}
