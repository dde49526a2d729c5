# Stands in for the PerlNET side of the PerlRuntime interpreter (Perl Dev Kit): serves the line
# protocol of PerlRuntime.Interpreter (Interpreter.cs) on standard input and output, and loads the
# program's Perl packages (*.pl) found beside it.
use strict;
use warnings;
use FindBin;

package PerlNET;

# Values by handle (the SV addresses the .NET side holds).
our %SV;
my $NextSV = 1;

# The protocol owns standard output; anything the packages print goes to standard error.
open(my $OUT, '>&', \*STDOUT) or die "PerlNET: $!";
open(STDOUT, '>&', \*STDERR) or die "PerlNET: $!";
binmode($OUT, ':encoding(UTF-8)');
binmode(STDIN, ':encoding(UTF-8)');
$OUT->autoflush(1);

sub escape { my ($s) = @_; $s =~ s/\\/\\\\/g; $s =~ s/\t/\\t/g; $s =~ s/\n/\\n/g; $s =~ s/\r/\\r/g; return $s; }
sub unescape { my ($s) = @_; $s =~ s/\\(.)/$1 eq 't' ? "\t" : $1 eq 'n' ? "\n" : $1 eq 'r' ? "\r" : $1/ge; return $s; }

sub encode {
    my ($v) = @_;
    return 'u' unless defined $v;
    return 'o' . $v->{id} if ref($v) && ref($v) eq 'PerlNET::Object';
    return 's' . escape("$v");
}

sub decode {
    my ($f) = @_;
    my ($t, $v) = (substr($f, 0, 1), substr($f, 1));
    return undef if $t eq 'u';
    return $SV{$v} if $t eq 'p';
    return bless { id => $v }, 'PerlNET::Object' if $t eq 'o';
    return $v + 0 if $t eq 'n';
    return unescape($v);
}

sub send_line { print $OUT join("\t", @_), "\n"; }

sub keep {
    my ($v) = @_;
    my $id = $NextSV++;
    $SV{$id} = $v;
    return ($id, encode(defined $v ? "$v" : undef));
}

# Calls the method $name of $self with the remaining arguments (the wrapper passes itself after
# the Perl object; the package's methods do not use it).
sub callm {
    my ($name, $self, $wrapper, @args) = @_;
    return $self->$name(@args);
}

# DESTROY of the wrapped packages: lets go of the .NET object.
sub _DISPOSE {
    my ($self) = @_;
    delete $self->{__net} if ref $self;
}

# Sends a .NET method call of a proxy and waits for its result.
sub callback {
    my ($obj, $name, @args) = @_;
    send_line('B', $obj->{id}, 's' . escape($name), map { encode($_) } @args);
    while (defined(my $line = <STDIN>)) {
        chomp $line;
        my @f = split /\t/, $line, -1;
        return decode($f[1]) if $f[0] eq 'R';
        die unescape(substr($f[1], 1)) . "\n" if $f[0] eq 'X';
    }
    exit 0;
}

sub serve {
    foreach my $file (sort glob("$FindBin::Bin/*.pl")) {
        next if $file eq "$FindBin::Bin/PerlNET.pl";
        unless (do $file) {
            send_line('X', encode("Could not load $file: " . ($@ || $! || 'false result')));
            return;
        }
    }
    send_line('R');
    while (defined(my $line = <STDIN>)) {
        chomp $line;
        my ($cmd, @f) = split /\t/, $line, -1;
        if ($cmd eq 'F') {
            delete $SV{$f[0]};
            next;
        }
        my @reply = eval {
            if ($cmd eq 'E') {
                package main;
                no strict;
                eval(PerlNET::decode($f[0]));
                die $@ if $@;
                return ('R');
            }
            if ($cmd eq 'N') {
                my ($package, $net, $callNew) = (decode($f[0]), decode($f[1]), $f[2]);
                my $obj = $callNew ? $package->new() : bless({}, $package);
                $obj->{__net} = $net;
                return ('R', keep($obj));
            }
            if ($cmd eq 'C') {
                my ($how, $context, $name, @args) = ($f[0], $f[1], decode($f[2]), map { decode($_) } @f[3 .. $#f]);
                no strict 'refs';
                if ($context eq 'v') {
                    if ($how eq 'm') { my $self = shift @args; $self->$name(@args); } else { &{"$name"}(@args); }
                    return ('R');
                }
                my $result = $how eq 'm' ? do { my $self = shift @args; scalar $self->$name(@args) } : scalar &{"$name"}(@args);
                return ('R', keep($result));
            }
            die "PerlNET: unknown request $cmd\n";
        };
        if ($@) {
            my $err = $@;
            $err =~ s/\s+\z//;
            @reply = ('X', encode($err));
        }
        send_line(@reply);
    }
}

# A .NET object held by Perl: its methods and properties are called on the .NET side.
package PerlNET::Object;

our $AUTOLOAD;

sub AUTOLOAD {
    my $self = shift;
    (my $name = $AUTOLOAD) =~ s/.*:://;
    return PerlNET::callback($self, $name, @_);
}

sub DESTROY {
    my ($self) = @_;
    PerlNET::send_line('D', $self->{id}) if defined $OUT;
}

package main;

PerlNET::serve();
