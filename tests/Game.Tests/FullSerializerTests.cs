// A private message thread, one of the game's saved classes, goes through the save path as SaveHelper chains it:
// fsSerializer, the string store, the binary printer, and back through the binary parser.
using System;
using FullSerializer;
using Xunit;

namespace Game.Tests
{
    public class FullSerializerTests
    {
        [Fact]
        public void AMessageHeldAsItsBaseClassComesBackAsTheSavedSubclassThroughTheBinarySave()
        {
            DateTime sent = new DateTime(2021, 3, 4, 18, 30, 0);
            PrivateMessageThread thread = new PrivateMessageThread(12);
            BadMoodMessage message = new BadMoodMessage();
            message.senderCharacterID = 12;
            message.messageSendDateTime = sent;
            message.messageRead = true;
            message.cachedText = "Not a good day.";
            // The thread keeps its messages as the base class PrivateMessage.
            thread.messages.Add(message);

            fsSerializer serializer = new fsSerializer();
            fsData data;
            Assert.True(serializer.TrySerialize(thread, out data).Succeeded);
            byte[] bytes = fsBinaryPrinter.ToBinary(fsDataStringStore.ConvertToStringStore(data));

            fsData parsed = fsDataStringStore.ConvertFromStringStore(fsBinaryParser.Parse(bytes));
            PrivateMessageThread loaded = new PrivateMessageThread();
            Assert.True(new fsSerializer().TryDeserialize(parsed, ref loaded).Succeeded);

            Assert.Equal(12, loaded.characterID);
            Assert.Equal(1, loaded.messages.size);
            BadMoodMessage loadedMessage = Assert.IsType<BadMoodMessage>(loaded.messages[0]);
            Assert.Equal(12, loadedMessage.senderCharacterID);
            Assert.Equal(sent, loadedMessage.messageSendDateTime);
            Assert.True(loadedMessage.messageRead);
            Assert.Equal("Not a good day.", loadedMessage.cachedText);
            Assert.Equal(0, loaded.CountUnreadMessages());
        }
    }
}
